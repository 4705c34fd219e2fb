/*
 * Builds a fixed, in-memory sample set for the UI: two floor configurations and seven room items,
 * created once in the static constructor and exposed through DataItems. The static constructor
 * runs before the first access to any member of the class, so DataItems is already filled when a
 * caller first reads it. Items hold references to the shared floor objects rather than copies, so
 * rooms on the same floor point at one AcConfigurationModel instance.
 */
using SmartAC.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace SmartAC.Helper
{
    public static class DataFactory
    {
        /// <summary>
        /// Shared by items 1 to 5, so a change to its Name or images shows on all five of them.
        /// </summary>
        static readonly AcConfigurationModel Category1;
        /// <summary>
        /// Shared by items 6 and 7.
        /// </summary>
        static readonly AcConfigurationModel Category2;

        /// <summary>
        /// The private setter stops callers from replacing the list, but they can still add to or
        /// clear the ObservableCollection it holds, and those changes raise collection
        /// notifications to bound views.
        /// </summary>
        public static IList<Item> DataItems { get; private set; }
        static DataFactory()
        {
            Category1 = new AcConfigurationModel
            {
                Name = "1st Floor",
                AcPowerImage = ImageSource.FromResource("SmartAC.Resources.AcPowerIcon.png"),
                ListImage = ImageSource.FromResource("SmartAC.Resources.ListIcon.png"),
            };

            Category2 = new AcConfigurationModel
            {
                Name = "2nd Floor",
                AcPowerImage = ImageSource.FromResource("SmartAC.Resources.AcPowerIcon.png"),
                ListImage = ImageSource.FromResource("SmartAC.Resources.ListIcon.png"),
            };

            DataItems = new ObservableCollection<Item>
            {
                new Item
                {
                    // Ids run from 1 to 7 with no gaps or repeats. Items 1 to 5 use Category1 and
                    // items 6 and 7 use Category2, so grouping by floor yields five rooms and two
                    // rooms.
                    ItemId = 1,
                    ItemTitle = "Living Room",
                    Floor = Category1,
                    ItemImage = ImageSource.FromResource("SmartAC.Resources.ColdMode.png"),
                },

                new Item
                {
                    ItemId = 2,
                    ItemTitle = "BedRoom",
                    Floor = Category1,
                    ItemImage = ImageSource.FromResource("SmartAC.Resources.home1.png"),
                },
                new Item
                {
                    ItemId = 3,
                    ItemTitle = "Kitchen",
                    Floor = Category1,
                    ItemImage = ImageSource.FromResource("SmartAC.Resources.Fanmode.png"),
                },
                new Item
                {
                    ItemId = 4,
                    ItemTitle = "Bath",
                    Floor = Category1,
                    ItemImage = ImageSource.FromResource("SmartAC.Resources.home2.png"),
                },

                new Item
                {
                    ItemId = 5,
                    ItemTitle = "Den",
                    Floor = Category1,
                    ItemImage = ImageSource.FromResource("SmartAC.Resources.Hotmode.png"),
                },

                new Item
                {
                    ItemId = 6,
                    ItemTitle = "Child Room",
                    Floor = Category2,
                    ItemImage = ImageSource.FromResource("SmartAC.Resources.home3.png"),

                },
                new Item
                {
                    ItemId = 7,
                    ItemTitle = "Guest Room",
                    Floor = Category2,
                    ItemImage = ImageSource.FromResource("SmartAC.Resources.ACColdGrey.png"),

                },
                
            };
        }
    }
}
