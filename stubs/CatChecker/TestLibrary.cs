// Stand-in for the host program's test library: a test's configuration, its result and the
// listener through which the host hands a result to a plug-in.
using CatChecker.Library.StateViewer;

namespace CatChecker.TestLibrary
{
    public class TestTierConfigurationEntry
    {
        public TestTierConfigurationEntry(int testId)
        {
            this.testId = testId;
        }

        public int testId { get; private set; }
    }

    public class TestResult
    {
        public TestResult(state state, string message, object resultData)
        {
            this.state = state;
            this.message = message;
            this.resultData = resultData;
        }

        public state state { get; private set; }
        public string message { get; private set; }
        public object resultData { get; private set; }
    }

    public class TestResultListener
    {
        public delegate void testResultAvailableEventHandler(TestTierConfigurationEntry testConf, TestResult testResult);

        public event testResultAvailableEventHandler testResultAvailable;

        public TestTierConfigurationEntry testConfiguration { get; set; }

        public void raiseTestResultAvailable(TestResult testResult)
        {
            if (testResultAvailable != null)
            {
                testResultAvailable(testConfiguration, testResult);
            }
        }
    }
}
