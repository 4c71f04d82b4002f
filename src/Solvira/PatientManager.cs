using LorreNix.Parameters;
using UnityEngine.Events;

namespace Solvira
{
    /// <summary>
    /// The patient manager's side of the application: its settings, read from the parameters, and
    /// the requests it sends.
    /// </summary>
    public static class PatientManager
    {
        public static class GPv3
        {
            /// <summary>
            /// Reads the parameter of that ID; an unknown key throws.
            /// </summary>
            public static T GetValue<T>(string key)
            {
                return (T)ParametersManager.GetParameter<T>(key);
            }
        }

        public static class Communication
        {
            /// <summary>
            /// Raised by the patient manager to ask for a recenter.
            /// </summary>
            public static UnityEvent OnRecenter = new UnityEvent();
        }
    }
}
