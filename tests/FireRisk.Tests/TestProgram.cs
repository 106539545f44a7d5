using System;
using telrara.Buses;
using telrara.Executors;
using telrara.Model;
using telrara.Objects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FireRisk.Tests
{
    /// <summary>
    /// Starts the program's query side once: the start's own settings, parameters, module folders
    /// and default objects, then the model on the ParameterBus and the query controller that loads
    /// every executor of the output folder, as the main controller does.
    /// </summary>
    public static class TestProgram
    {
        private static bool _started;

        public static void Start()
        {
            if (_started) return;
            _started = true;
            global::FireRisk.Program.Initialize();
            ParameterBus.setParameter("Model", new CModel());
            new CQueryController().initialize();
        }

        public static IModel Model
        {
            get { return ParameterBus.getParameter<IModel>("Model"); }
        }

        /// <summary>
        /// Sends a query with name/value pairs and returns it with its answers.
        /// </summary>
        public static CQuery Send(int code, params object[] parameters)
        {
            Start();
            CQuery query = new CQuery(code);
            for (int i = 0; i < parameters.Length; i += 2)
                query.setParameter((string)parameters[i], parameters[i + 1]);
            MessageBus.sendQuery(query);
            return query;
        }

        /// <summary>
        /// Sends a query whose last step needs the WPF runtime, which the test host lacks: that
        /// step's FileNotFoundException is expected; everything before it has run.
        /// </summary>
        public static void SendUpToWpf(int code, params object[] parameters)
        {
            System.IO.FileNotFoundException e = Assert.Throws<System.IO.FileNotFoundException>(() => Send(code, parameters));
            Assert.StartsWith("PresentationFramework", e.FileName);
        }

        public static IObject Create(string className, IObject parent = null)
        {
            return parent == null
                ? Send(1, "ClassName", className).getParameter<IObject>("Object", null)
                : Send(1, "ClassName", className, "Parent", parent).getParameter<IObject>("Object", null);
        }
    }
}
