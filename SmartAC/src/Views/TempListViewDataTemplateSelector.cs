/*
 * Chooses the Xamarin.Forms template for each temperature list row, giving auto-list entries
 * AutoTemplate and every other entry TempListTemplate.
 */
using Xamarin.Forms;

namespace SmartAC.Views
{
    public class TempListViewDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AutoTemplate { get; set; }
        public DataTemplate TempListTemplate { get; set; }

        /// <summary>
        /// The item must be an EstiaTempItemSourceModel, since the cast below throws for any other
        /// type and for null.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Return the template that matches whether the item is an auto-list entry.
            if (!((Models.EstiaModels.EstiaTempItemSourceModel)item).IsAutoList)
            {
                return this.TempListTemplate;

            }
            else
            {
                return this.AutoTemplate;
            }
        }
    }
}
