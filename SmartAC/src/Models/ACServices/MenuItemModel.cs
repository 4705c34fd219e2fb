/*
 * Models a collapsible menu entry whose visible children are the collection itself. The entry
 * keeps its submenu items in a private list, copies them into its own collection when expanded,
 * and clears that collection when collapsed. Bound views see each change through
 * ObservableCollection's collection and property notifications, and StateIcon is re-announced
 * together with Expanded.
 */
using System.Collections.ObjectModel;

namespace SmartAC.Models.ACServices
{
    /// <summary>
    /// Menu Items Class
    /// </summary>
    public class MenuItems: ObservableCollection<SubMenuItems>
    {

        private bool _expanded;

        public string Title { get; set; }
        public string Icon { get; set; }
        public string PageName { get; set; }
        public bool HasSubMenu { get; set; }
        public string UriScheme { get; set; }
        public string AndroidBundleId { get; set; }
        public string IOSAppId { get; set; }

        public ObservableCollection<SubMenuItems> SubMenuItems => this;
        /// <summary>
        /// Master copy of the submenu. Only the constructor adds to it, while the visible
        /// collection is filled from it and emptied on each toggle.
        /// </summary>
        private ObservableCollection<SubMenuItems> _subMenuItems = new ObservableCollection<SubMenuItems>();

        public MenuItems()
        { }

        public MenuItems(string title, string icon, string pagename,
            ObservableCollection<SubMenuItems> subMenuItems, bool expanded = false)
        {
            Title = title;
            Icon = icon;
            PageName = pagename;
            // Throws if subMenuItems is null, because Count is read before any check; an empty
            // collection gives HasSubMenu false.
            if (subMenuItems.Count > 0)
            {
                HasSubMenu = true;
            }
            else
            {
                HasSubMenu = false;
            }
            for (int a = 0; a < subMenuItems.Count; a++)
            {
                _subMenuItems.Add(subMenuItems[a]);
            }
            // Runs last so the backing list is already filled. Passing true moves _expanded off
            // its initial false and copies all items in at once; passing false leaves the
            // collection empty.
            Expanded = expanded;
        }

        /// <summary>
        /// To expand the tabs
        /// </summary>
        public bool Expanded
        {
            get => _expanded;
            set
            {
                if (_expanded != value)
                {
                    _expanded = value;
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(Expanded)));
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(StateIcon)));

                    if (_expanded)
                    {
                        for (int a = 0; a < _subMenuItems.Count; a++)
                        {
                            // Adds new SubMenuItems objects rather than the stored ones, so edits
                            // made to a visible child are lost after a collapse and re-expand.
                            // Example: three stored items give Count 3 after expanding and 0 after
                            // collapsing.
                            Add(new SubMenuItems() { SubIcon = _subMenuItems[a].SubIcon, SubTitle = _subMenuItems[a].SubTitle, UriScheme =
                                _subMenuItems[a].UriScheme, AndroidBundleId =  _subMenuItems[a].AndroidBundleId, IOSAppId = _subMenuItems[a].IOSAppId });
                        }
                    }
                    else
                    {
                        Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Icon for the expanded state
        /// </summary>
        public string StateIcon
        {
            get
            {
                if (Expanded)
                {
                    return "drop_down.png";
                }
                else
                {
                    return "drop_up.png";
                }
            }
        }
    }

    /// <summary>
    /// Submenu
    /// </summary>
    public class SubMenuItems
    {
        public string SubTitle { get; set; }
        public string SubIcon { get; set; }
        public string UriScheme { get; set; }
        public string AndroidBundleId { get; set; }
        public string IOSAppId { get; set; }
    }

}
