// Stand-in of the PlayFab SDK's test runner types (PlayFab.UUnit): not the SDK. The suite finds the
// non-abstract subclasses of the type it is given in the loaded assemblies, takes their methods
// marked [UUnitTest] (the attribute lives in src/) as tests, and runs them one per RunOneTest call, each
// on a new instance of its class; a test passes when it returns without throwing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PlayFab.UUnit
{
    public class UUnitTestCase { }

    public class UUnitTestResult
    {
        internal int run;
        internal readonly List<string> failures = new List<string>();

        public string Summary()
        {
            string summary = run + " tests run, " + (run - failures.Count) + " passed, " + failures.Count + " failed";
            foreach (string failure in failures) summary += "\n" + failure;
            return summary;
        }
    }

    public class UUnitTestSuite
    {
        readonly List<MethodInfo> tests = new List<MethodInfo>();
        readonly UUnitTestResult results = new UUnitTestResult();
        int next;

        public void FindAndAddAllTestCases(Type testCaseType)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type type in types.Where(t => !t.IsAbstract && testCaseType.IsAssignableFrom(t)).OrderBy(t => t.FullName))
                    foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).OrderBy(m => m.MetadataToken))
                        if (method.GetParameters().Length == 0 && method.GetCustomAttributes(true).Any(a => a.GetType().Name == "UUnitTestAttribute"))
                            tests.Add(method);
            }
        }

        // Runs the next test; true once every test has run.
        public bool RunOneTest()
        {
            if (next < tests.Count)
            {
                MethodInfo test = tests[next++];
                results.run++;
                try
                {
                    test.Invoke(Activator.CreateInstance(test.ReflectedType, true), null);
                }
                catch (Exception e)
                {
                    Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    results.failures.Add("FAILED " + test.ReflectedType.FullName + "." + test.Name + ": " + cause.Message);
                }
            }
            return next >= tests.Count;
        }

        public UUnitTestResult GetResults()
        {
            return results;
        }
    }
}
