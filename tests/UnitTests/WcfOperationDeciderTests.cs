using System;
using System.ServiceModel;
using System.Threading.Tasks;
using JalraLia.NET.Common.Interfaces;
using JalraLia.NET.Common.WCF;
using Xunit;

namespace UnitTests
{
    [ServiceContract]
    public interface ICalcService : IInterProcessCommunicationServiceWCF
    {
        [OperationContract] int Answer();
        [OperationContract] int Broken();
        [OperationContract] bool IsReady();
        [OperationContract] Task<int> AnswerLater();
        [OperationContract] Task<bool> Accepts(string text, int count);
        [OperationContract] bool Has(string text);
    }

    public class CalcService : BaseInterProcessCommunicationServiceWCF, ICalcService
    {
        public int Answer() => 42;
        public int Broken() => throw new InvalidOperationException();
        public bool IsReady() => true;
        public async Task<int> AnswerLater() { await Task.Yield(); return 43; }
        public Task<bool> Accepts(string text, int count) => Task.FromResult(text.Length == count);
        public bool Has(string text) => text == "yes";
    }

    public abstract class CalcDecider : BaseWCFOperationDecider<ICalcService, CalcService>
    {
        protected override string PipeName => "UnitTestsCalc";
        /// <summary>
        /// The HelperCalc test expects this helper not to start, so its int operations return 740
        /// and its bool operations return false.
        /// </summary>
        protected override string HelperApplicationName => "NoSuchHelper.exe";
        protected override string HelperApplicationMutex => "UnitTestsNoSuchHelperMutex";
        protected override string RunVerb => "runas";

        /// <summary>
        /// Each wrapper keeps the contract operation's name, because the tests rely on operations
        /// being found by the calling method's name.
        /// </summary>
        public int Answer() => DecideAndExecuteIntServiceOperation();
        public int Broken() => DecideAndExecuteIntServiceOperation();
        /// <summary>
        /// Missing has no counterpart in ICalcService; the tests expect it to return -1 rather than
        /// throw.
        /// </summary>
        public int Missing() => DecideAndExecuteIntServiceOperation();
        public bool IsReady() => DecideAndExecuteBoolServiceOperation();
        public Task<int> AnswerLater() => DecideAndExecuteIntServiceOperationAsync();
        /// <summary>
        /// Arguments go in the contract's parameter order: text, then count.
        /// </summary>
        public Task<bool> Accepts(string text, int count) => DecideAndExecuteBoolServiceOperationAsync(new object[] { text, count });
        public bool Has(string text) => DecideAndExecuteBoolServiceOperationWithParams(new object[] { text });
    }

    public class LocalCalc : CalcDecider { protected override bool IsExecuteInternally => true; }

    public class HelperCalc : CalcDecider { protected override bool IsExecuteInternally => false; }

    public class WcfOperationDeciderTests
    {
        [Fact]
        public async Task RunsOperationsOnTheLocalServiceByName()
        {
            var calc = new LocalCalc();
            // With IsExecuteInternally true, RunWCFIfNeeded is still expected to return true.
            Assert.True(calc.RunWCFIfNeeded());
            Assert.Equal(42, calc.Answer());
            Assert.True(calc.IsReady());
            Assert.Equal(43, await calc.AnswerLater());
            Assert.True(await calc.Accepts("abc", 3));
            Assert.False(await calc.Accepts("abc", 2));
            Assert.True(calc.Has("yes"));
        }

        [Fact]
        public void FailuresGiveTheErrorValues()
        {
            var calc = new LocalCalc();
            // An exception thrown inside the service comes back as -1.
            Assert.Equal(-1, calc.Broken());
            Assert.Equal(-1, calc.Missing()); // no such operation in the contract
        }

        [Fact]
        public async Task AHelperThatCannotStartGives740OrFalse()
        {
            var calc = new HelperCalc();
            Assert.Equal(740, calc.Answer());
            Assert.Equal(740, await calc.AnswerLater());
            Assert.False(calc.IsReady());
            Assert.False(calc.Has("yes"));
            // A failed launch must leave IsServiceLaunched false.
            Assert.False(calc.IsServiceLaunched);
        }
    }
}
