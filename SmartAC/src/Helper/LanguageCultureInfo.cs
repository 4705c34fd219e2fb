/*
 * A plain data holder that pairs a culture code with its display name.
 */
namespace SmartAC.Helper
{
    public class LanguageCultureInfo
    {
        public LanguageCultureInfo()
        {
        }
        public string CultureCode { get; set; }

        public string CultureName { get; set; }
    }
}
