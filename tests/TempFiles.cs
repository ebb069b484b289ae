using System;
using System.IO;

namespace SirenNet.Tests
{
    // A folder of its own for each test, for the files it writes.
    public abstract class TempFiles : IDisposable
    {
        protected readonly string Dir = Directory.CreateTempSubdirectory("siren").FullName;

        protected string Write(string name, string text)
        {
            string path = Path.Combine(Dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
