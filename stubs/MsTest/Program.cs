/*
 * Stands in for mstest.exe (Visual Studio's command-line test runner, Windows only), as called by
 * SELDANOR.ProjectBuilder's UnitTester (BuildOptions.MSTestPath):
 *   MsTest.exe /testcontainer:"<tests.dll>" [/resultsfile:"TestResults\<name>.trx"] [/test:"<name>[,<name>...]"]
 * Does mstest's plain work: loads the test assembly, runs every public method marked [TestMethod] of every class
 * marked [TestClass] (attributes matched by name, so MSTest.TestFramework's work), with [TestInitialize] and
 * [TestCleanup] around each test; [Ignore] gives NotExecuted; /test: keeps the tests whose method or Class.Method
 * name is listed. Writes a .trx (namespace http://microsoft.com/schemas/VisualStudio/TeamTest/2010) to the results
 * file, relative to the working folder. Exit code 0 when every test that ran passed, else 1.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace MsTest
{
    /// <summary>
    /// Runs the tests of one assembly by reflection, counts the outcomes and can write a .trx.
    /// Unlike mstest.exe, it runs no [ClassInitialize], [ClassCleanup], [AssemblyInitialize] or
    /// [AssemblyCleanup] methods and ignores [ExpectedException] and [Timeout]. A test that throws
    /// its expected exception is therefore reported Failed here.
    /// </summary>
    public static class Program
    {
        static readonly XNamespace Trx = "http://microsoft.com/schemas/VisualStudio/TeamTest/2010";

        public static int Main(string[] args)
        {
            string container = null, resultsFile = null;
            List<string> filter = null;
            foreach (var arg in args)
            {
                if (arg.StartsWith("/testcontainer:", StringComparison.OrdinalIgnoreCase)) container = arg.Substring(15).Trim('"');
                else if (arg.StartsWith("/resultsfile:", StringComparison.OrdinalIgnoreCase)) resultsFile = arg.Substring(13).Trim('"');
                else if (arg.StartsWith("/test:", StringComparison.OrdinalIgnoreCase)) (filter = filter ?? new List<string>()).AddRange(arg.Substring(6).Trim('"').Split(','));
            }
            if (container == null)
            {
                Console.WriteLine("Usage: MsTest /testcontainer:<assembly> [/resultsfile:<file.trx>] [/test:<names>]");
                return 1;
            }

            var assembly = Assembly.LoadFrom(Path.GetFullPath(container));
            var results = new XElement(Trx + "Results");
            int passed = 0, failed = 0, notExecuted = 0;
            foreach (var type in assembly.GetTypes().Where(t => HasAttribute(t, "TestClassAttribute")))
            {
                var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance);
                foreach (var method in methods.Where(m => HasAttribute(m, "TestMethodAttribute")))
                {
                    if (filter != null && !filter.Any(f => f == method.Name || f == type.Name + "." + method.Name || f == type.FullName + "." + method.Name)) continue;

                    var start = DateTime.Now;
                    string outcome, error = null;
                    if (HasAttribute(method, "IgnoreAttribute"))
                    {
                        outcome = "NotExecuted";
                        notExecuted++;
                    }
                    else
                    {
                        try
                        {
                            var instance = Activator.CreateInstance(type);
                            foreach (var init in methods.Where(m => HasAttribute(m, "TestInitializeAttribute"))) init.Invoke(instance, null);
                            try
                            {
                                method.Invoke(instance, null);
                            }
                            finally
                            {
                                foreach (var cleanup in methods.Where(m => HasAttribute(m, "TestCleanupAttribute"))) cleanup.Invoke(instance, null);
                            }
                            outcome = "Passed";
                            passed++;
                        }
                        catch (TargetInvocationException exception)
                        {
                            outcome = "Failed";
                            error = exception.InnerException.ToString();
                            failed++;
                        }
                    }
                    Console.WriteLine("{0,-12}{1}.{2}", outcome, type.FullName, method.Name);

                    var result = new XElement(Trx + "UnitTestResult",
                        new XAttribute("executionId", Guid.NewGuid()), new XAttribute("testId", Guid.NewGuid()),
                        new XAttribute("testName", method.Name), new XAttribute("computerName", Environment.MachineName),
                        new XAttribute("duration", (DateTime.Now - start).ToString()), new XAttribute("startTime", start.ToString("o")),
                        new XAttribute("endTime", DateTime.Now.ToString("o")), new XAttribute("outcome", outcome));
                    if (error != null) result.Add(new XElement(Trx + "Output", new XElement(Trx + "ErrorInfo", new XElement(Trx + "Message", error))));
                    results.Add(result);
                }
            }

            var total = passed + failed + notExecuted;
            Console.WriteLine("Summary");
            Console.WriteLine("{0}/{1} test(s) Passed, {2} Failed", passed, total, failed);

            if (resultsFile != null)
            {
                resultsFile = Path.GetFullPath(resultsFile.Replace('\\', Path.DirectorySeparatorChar));
                Directory.CreateDirectory(Path.GetDirectoryName(resultsFile));
                // The trx holds only Results and ResultSummary, and each result gets a fresh
                // random testId. An mstest trx also carries TestDefinitions and TestEntries that
                // tie each result to its test.
                new XDocument(new XElement(Trx + "TestRun", new XAttribute("id", Guid.NewGuid()), new XAttribute("name", Path.GetFileNameWithoutExtension(resultsFile)),
                    results,
                    new XElement(Trx + "ResultSummary", new XAttribute("outcome", failed > 0 ? "Failed" : "Completed"),
                        new XElement(Trx + "Counters", new XAttribute("total", total), new XAttribute("executed", passed + failed),
                            new XAttribute("passed", passed), new XAttribute("failed", failed), new XAttribute("notExecuted", notExecuted)))))
                    .Save(resultsFile);
                Console.WriteLine("Results file: " + resultsFile);
            }
            return failed > 0 ? 1 : 0;
        }

        static bool HasAttribute(MemberInfo member, string name)
        {
            return member.GetCustomAttributes(true).Any(a => a.GetType().Name == name);
        }
    }
}
