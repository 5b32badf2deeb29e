/*
 * Checks that the hzclient library exports every entry point the SDK assembly imports from it. The
 * imports are found by reading the DllImport attribute on every static method of every type.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using EvteTo.Horizon.Client.SDK;
using Xunit;

namespace EvteTo.Horizon.Client.SDK.Tests
{
    public class ExportTests
    {
        [Fact]
        public void TheStandInExportsEveryImportedEntryPoint()
        {
            Assembly sdk = typeof(HorizonClient).Assembly;
            string[] imports = sdk.GetTypes()
                .SelectMany(type => type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(method => method.GetCustomAttribute<DllImportAttribute>())
                .Where(import => import != null && import.Value == "hzclient")
                .Select(import => import.EntryPoint)
                .ToArray();
            IntPtr library = NativeLibrary.Load("hzclient", sdk, null);

            // Without these Contains checks, an empty import list would also pass the final
            // Assert.Empty.
            Assert.Contains("bky", imports);
            Assert.Contains("IsShortcutsConfigured", imports);
            Assert.Empty(imports.Where(name => !NativeLibrary.TryGetExport(library, name, out _)));
        }
    }
}
