// Stands in for the host program: creates the plug-in class by its name and calls each method named on the command line.
namespace Host
{
    using System;

    internal static class Program
    {
        private static void Main(string[] args)
        {
            Type subassemblyType = Type.GetType("Subassembly.RStO12_Tafel_3_Zeile_7_V2020_1, Subassembly", true);
            object subassembly = Activator.CreateInstance(subassemblyType);
            foreach (string method in args)
            {
                subassemblyType.GetMethod(method).Invoke(subassembly, null);
            }
        }
    }
}
