/*
 * Named, observable list of HomeAcBindableGroup entries. Name serves as the group's label, and
 * additions or removals raise collection change events.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SmartAC.Models.ACServices;

namespace SmartAC.Models.EnergyModels
{
    public class EnergyAcBindableGroup : ObservableCollection<HomeAcBindableGroup>
    {
        #region Public string properties

        public string Name { get; private set; }

        #endregion

        #region Constructor

        public EnergyAcBindableGroup(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Copies the items of source into the new collection.
        /// </summary>
        public EnergyAcBindableGroup(string name, IEnumerable<HomeAcBindableGroup> source) : base(source)
        {
            Name = name;
        }


        #endregion       
    }
}
