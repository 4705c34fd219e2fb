using System;
using System.IO;
using Host;

namespace SmartAC.Tests
{
    /// <summary>
    /// Starts the app in the phone stand-in with its own empty Properties file, as a fresh install.
    /// </summary>
    public abstract class PhoneTest : IDisposable
    {
        protected readonly Phone Phone = new Phone { Output = TextWriter.Null };

        protected void StartApp()
        {
            Phone.PropertiesPath = Path.Combine(Path.GetTempPath(), "smartac-tests", Guid.NewGuid() + ".json");
            Phone.Start(() => new App());
        }

        public void Dispose() => Phone.Dispose();
    }
}
