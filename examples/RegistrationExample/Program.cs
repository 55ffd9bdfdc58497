using System;
using Sage.Desktop;

namespace RegistrationExample
{
    /// <summary>
    /// Registers a desktop, a help folder, a task provider and a product with one module through
    /// DesktopRegistrar, as an installer does, then prints what the registrar lists back.
    /// The store lies under SAGE_DESKTOP_ROOT (default: SageData beside this program).
    /// </summary>
    internal static class Program
    {
        private const string ProductCategory = "8CF4310B-E044-45d0-ADA3-98DDA1B0FB04";

        private static void Main()
        {
            DesktopRegistrar.RegisterDesktop("ExampleDesktop");
            DesktopRegistrar.GetRegistrar("Help").RegisterExtension("ExampleHelp", @"C:\Example\Help");
            DesktopRegistrar.TaskRegistrar.RegisterTasks("ExampleTasks", @"C:\Example\Tasks", ProductCategory);
            IProductRegistrar products = DesktopRegistrar.ProductRegistrar;
            products.RegisterProduct("ExampleProduct", "Example Product", "An example", "Example Customer", "1.0", "REG-1");
            products.RegisterModule("ExampleProduct", "ExampleModule", "Example Module", "1.0", "REG-2");

            Console.WriteLine("Desktops: " + string.Join(", ", DesktopRegistrar.GetRegisteredDesktops()));
            foreach (IExtensionSet help in DesktopRegistrar.GetRegistrar("Help").GetRegisteredExtensions())
            {
                Console.WriteLine("Help folder: {0} = {1}", help.Key, help.Path);
            }
            foreach (ITaskInfoSet task in DesktopRegistrar.TaskRegistrar.GetRegisteredTaskInfoByCategory(ProductCategory))
            {
                Console.WriteLine("Task provider: {0} = {1} (category {2})", task.Key, task.Path, task.Category);
            }
            Console.WriteLine("Installed products: " + products.InstalledProducts);
        }
    }
}
