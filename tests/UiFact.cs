using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

namespace BravaVan.Tests
{
    /// <summary>
    /// A test that drives windows: its class is built, run and disposed on the windows' thread,
    /// whose message loop runs until the test ends, so the windows' async handlers come back to it.
    /// </summary>
    [XunitTestCaseDiscoverer("BravaVan.Tests.UiFactDiscoverer", "BravaVan.Tests")]
    public class UiFactAttribute : FactAttribute
    {
    }

    public class UiFactDiscoverer : IXunitTestCaseDiscoverer
    {
        private readonly IMessageSink sink;

        public UiFactDiscoverer(IMessageSink sink)
        {
            this.sink = sink;
        }

        public IEnumerable<IXunitTestCase> Discover(ITestFrameworkDiscoveryOptions options, ITestMethod method, IAttributeInfo attribute)
        {
            yield return new UiTestCase(sink, options.MethodDisplayOrDefault(), options.MethodDisplayOptionsOrDefault(), method);
        }
    }

    public class UiTestCase : XunitTestCase
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Called by the de-serializer", true)]
        public UiTestCase()
        {
        }

        public UiTestCase(IMessageSink sink, TestMethodDisplay display, TestMethodDisplayOptions displayOptions, ITestMethod method)
            : base(sink, display, displayOptions, method)
        {
        }

        // Mono posts every WinForms continuation to the thread that first made its
        // synchronization context, so all such tests share one thread, started once.
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        static UiTestCase()
        {
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (var next in work.GetConsumingEnumerable()) next();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public override Task<RunSummary> RunAsync(IMessageSink sink, IMessageBus bus, object[] arguments, ExceptionAggregator aggregator, CancellationTokenSource cancellation)
        {
            var done = new TaskCompletionSource<RunSummary>();
            work.Add(() =>
            {
                var run = base.RunAsync(sink, bus, arguments, aggregator, cancellation);
                while (!run.IsCompleted)
                {
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
                if (run.IsFaulted) done.SetException(run.Exception.InnerExceptions);
                else done.SetResult(run.Result);
            });
            return done.Task;
        }
    }
}
