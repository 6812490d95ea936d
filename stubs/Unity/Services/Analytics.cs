// Stand-in for Unity Gaming Services Core and Analytics (Unity.Services.Core, .Core.Environments,
// .Analytics): initialization, consent-gated data collection, and events kept in memory only (nothing is
// sent anywhere).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Core;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initializing, Initialized }

    public class InitializationOptions
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public InitializationOptions SetOption(string key, object value)
        {
            values[key] = value;
            return this;
        }
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        public static Task InitializeAsync(InitializationOptions options)
        {
            if (options == null) throw new ArgumentNullException(nameof(options));
            // The options, including any environment name, are never read, and the state goes
            // straight to Initialized, whereas Unity Services initializes asynchronously and
            // passes through Initializing.
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }

    public class ServicesInitializationException : Exception
    {
        public ServicesInitializationException(string message) : base(message) { }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        internal const string EnvironmentNameKey = "com.unity.services.core.environment-name";

        public static InitializationOptions SetEnvironmentName(this InitializationOptions self, string environmentName)
        {
            if (string.IsNullOrEmpty(environmentName)) throw new ArgumentException("Environment name cannot be null or empty.", nameof(environmentName));
            return self.SetOption(EnvironmentNameKey, environmentName);
        }
    }
}

namespace Unity.Services.Analytics
{
    // A custom event: its name and the parameters the subclass sets.
    public abstract class Event
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        protected Event(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("An event needs a name.", nameof(name));
            EventName = name;
        }

        public string EventName { get; }
        public IReadOnlyDictionary<string, object> Parameters => parameters;

        protected void SetParameter(string name, string value) => parameters[name] = value;
        protected void SetParameter(string name, int value) => parameters[name] = value;
        protected void SetParameter(string name, float value) => parameters[name] = value;
        protected void SetParameter(string name, bool value) => parameters[name] = value;
    }

    public interface IAnalyticsService
    {
        void StartDataCollection();
        void StopDataCollection();
        void RecordEvent(Event e);
        void Flush();
    }

    // Events recorded while collection is on wait in a buffer; Flush moves them to Sent, which stays in memory.
    public class AnalyticsService : IAnalyticsService
    {
        static readonly AnalyticsService instance = new AnalyticsService();

        public static IAnalyticsService Instance
        {
            get
            {
                if (UnityServices.State != ServicesInitializationState.Initialized)
                    throw new ServicesInitializationException("The Analytics service has not been initialized. Call UnityServices.InitializeAsync() first.");
                return instance;
            }
        }

        public static bool IsCollecting { get; private set; }
        public static List<(string name, Dictionary<string, object> parameters)> Buffered { get; } = new List<(string, Dictionary<string, object>)>();
        public static List<(string name, Dictionary<string, object> parameters)> Sent { get; } = new List<(string, Dictionary<string, object>)>();

        public void StartDataCollection() => IsCollecting = true;

        public void StopDataCollection()
        {
            IsCollecting = false;
            Buffered.Clear();
        }

        public void RecordEvent(Event e)
        {
            if (e == null) throw new ArgumentNullException(nameof(e));
            if (!IsCollecting) return;
            Buffered.Add((e.EventName, new Dictionary<string, object>(e.Parameters)));
        }

        public void Flush()
        {
            if (!IsCollecting) return;
            Sent.AddRange(Buffered);
            Buffered.Clear();
        }
    }
}
