using System;
using UnityEngine;

namespace PlayFab.UUnit
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UUnitTestAttribute : System.Attribute
    {
        public UUnitTestAttribute()
        {
        }
    }

    /// <summary>
    /// This allows tests to run incrementally during the game loop without blocking
    /// </summary>
    public class UnityIncrementalTestRunner : MonoBehaviour
    {
        private UUnitTestSuite suite = new UUnitTestSuite();
        // Use this for initialization
        public void Start()
        {
            // Test cases are collected once in Start, before the first Update runs any test.
            suite.FindAndAddAllTestCases(typeof(UUnitTestCase));
        }

        // Update is called once per frame
        public void Update()
        {
            // A true result ends the run: the summary is logged once and the runner object is
            // destroyed, so Update stops.
            if (suite.RunOneTest())
            {
                UUnitTestResult results = suite.GetResults();
                Debug.Log(results.Summary());
                Destroy(this.gameObject);
            }
        }
    }
}
