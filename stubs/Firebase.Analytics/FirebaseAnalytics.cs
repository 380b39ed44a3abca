// Stand-in for Firebase Analytics (Firebase.Analytics): no network; each event becomes one Debug.Log line.
namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string ParameterGroupId = "group_id";

        public static void LogEvent(string name, string parameterName, string parameterValue) =>
            UnityEngine.Debug.Log($"Analytics: {name} {parameterName}={parameterValue}");

        public static void LogEvent(string name, string parameterName, long parameterValue) =>
            LogEvent(name, parameterName, parameterValue.ToString());
    }
}
