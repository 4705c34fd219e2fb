// Stand-in for the phone's launcher: starts SmartAC on the phone stand-in and reads touches from standard input.
using System;

namespace Host
{
    public static class Program
    {
        public static int Main()
        {
            var phone = new Phone();
            // The app's messages store stays with this install, as its Properties do.
            SmartAC.App.CmsDatabase = new SmartAC.Services.CmsServices.CmsItemDatabase(Environment.GetEnvironmentVariable("SMARTAC_CMSDATABASE")
                ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SmartAC", "cms.db3"));
            phone.Start(() => new SmartAC.App());
            string line;
            while (!phone.Closed && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                phone.Print("> " + line);
                phone.Do(line);
            }
            if (!phone.Closed)
            {
                phone.Do("quit");
            }
            return 0;
        }
    }
}
