// Stand-in for the vendor's .NET Framework cleanup tool, a Windows program that can't be had
// here. Called as: cleanup_tool.exe /q:a /c:"cleanup.exe /p <product> /u". It removes the
// product from installed_products.txt beside it and exits 0, or 1 when it was not listed.
using System;
using System.IO;
using System.Linq;

namespace CleanupTool
{
    static class Program
    {
        static int Main(string[] args)
        {
            var command = string.Join(" ", args);
            var start = command.IndexOf("/p ") + 3;
            var product = command.Substring(start, command.LastIndexOf(" /u") - start).Trim();

            var listFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "installed_products.txt");
            var installed = File.ReadAllLines(listFile).ToList();
            if (!installed.Remove(product))
            {
                Console.Error.WriteLine(product + " is not installed");
                return 1;
            }
            File.WriteAllLines(listFile, installed);
            Console.WriteLine(product + " removed");
            return 0;
        }
    }
}
