/*
 * Opens each WPF program's compiled resources without running it and checks that the main window's
 * BAML sits where StartupUri="MainWindow.xaml" will resolve. BamlNames lists the entry names in
 * the program's g.resources, and the test works out the expected folder from where app.baml is
 * found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using Xunit;

namespace Tests.SmallPrograms
{
    public class StartPageTests
    {
        /// <summary>
        /// The BAML names in a WPF program's &lt;name&gt;.g.resources.
        /// </summary>
        private static List<string> BamlNames(string program)
        {
            // ReflectionOnlyLoadFrom reads metadata and resources without running the program's
            // code; the executable is expected beside the test assembly.
            Assembly assembly = Assembly.ReflectionOnlyLoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program + ".exe"));
            List<string> names = new List<string>();

            using (ResourceReader reader = new ResourceReader(assembly.GetManifestResourceStream(program + ".g.resources")))
            {
                IDictionaryEnumerator entry = reader.GetEnumerator();
                while (entry.MoveNext())
                {
                    // WPF stores BAML entry keys as lower-case paths, which is why the test looks
                    // for "app.baml" and "mainwindow.baml".
                    names.Add((string)entry.Key);
                }
            }
            return names;
        }

        /// <summary>
        /// StartupUri="MainWindow.xaml" resolves beside the App's own BAML, or from the assembly's
        /// root when App.xaml compiles to none.
        /// </summary>
        [Fact]
        public void TheStartupUriFindsTheMainWindowOfAtuSmiInfoAndWaitAdorner()
        {
            foreach (string program in new string[] { "ATU", "SmiInfo", "WaitAdorner" })
            {
                List<string> names = BamlNames(program);
                string app = names.Find(name => name.EndsWith("app.baml"));
                // For "views/app.baml" the folder is "views/", so "views/mainwindow.baml" is
                // expected; with no app.baml the folder is empty and the root entry is expected.
                string folder = app == null ? string.Empty : app.Substring(0, app.Length - "app.baml".Length);

                Assert.Contains(folder + "mainwindow.baml", names);
            }
        }
    }
}
