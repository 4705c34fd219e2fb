using Xamarin.Forms;

namespace SmartAC.Views
{
    /// <summary>
    /// Picks the row template of the Estia home list: group and unit headers, or zone rows.
    /// </summary>
    public class EstiaListViewDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate ChildTemplate { get; set; }

        /// <summary>
        /// Header rows ("all" and each unit) use HeaderTemplate; zone and hot water rows use ChildTemplate.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is Models.EstiaModels.EstiaListItemModel estiaItem && estiaItem.IsGroupHeader)
            {
                return this.HeaderTemplate;
            }
            else
            {
                return this.ChildTemplate;
            }
        }
    }
}
