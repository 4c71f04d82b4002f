/*
 * Keeps a list of typed parameters on one scene object that a static instance exposes, so any
 * script can read or write values by string id. Every lookup is a linear search of the list, and
 * the first entry with a matching id wins, so a duplicate id hides later entries. The static
 * accessors fill instance lazily with FindObjectOfType when Awake has not run yet. The setters and
 * typed getters ignore unknown ids and fall back to defaults, while the generic getter assumes the
 * id exists.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorreNix.Parameters
{
    [ExecuteInEditMode]
    public class ParametersManager : MonoBehaviour
    {
        public List<Parameter> parameters = new List<Parameter>();
        public static ParametersManager instance;

        void Awake()
        {
            // Accepting instance == this lets Awake run again on the object already registered
            // without that object destroying itself.
            if (instance == this || instance == null)
            {
                instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            DontDestroyOnLoad(gameObject);
        }

        public static bool Exists(string parameterID)
        {
            if (instance == null)
            {
                // If no ParametersManager exists in the loaded scenes, instance stays null and the
                // search below throws, so a manager must be present before any static call.
                instance = FindObjectOfType<ParametersManager>();
            }
            return instance.parameters.Find(x => x.parameterID == parameterID) != null;
        }

        /// <summary>
        /// Unknown ids are ignored here and in the other overloads. The assignment replaces only
        /// the field that matches the argument's type and leaves parameterType unchanged.
        /// </summary>
        public static void SetParameter(string parameterID, int intParameter)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                p.valueInt = intParameter;
        }
        public static void SetParameter(string parameterID, float floatParameter)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                p.valueFloat = floatParameter;
        }
        public static void SetParameter(string parameterID, bool boolParameter)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                p.valueBool = boolParameter;
        }
        public static void SetParameter(string parameterID, string stringParameter)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                p.valueString = stringParameter;
        }
        public static void SetParameter(string parameterID, SliderParameter sliderParameter)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                p.valueSlider = sliderParameter;
        }
        public static void SetParameter(string parameterID, DropdownParameter dropdownParameter)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                p.valueDropdown = dropdownParameter;
        }

        /// <summary>
        /// Unlike the lookups, this reads instance directly with no FindObjectOfType fallback, so
        /// Awake or an earlier lookup must have set it.
        /// </summary>
        public static List<Parameter> GetParameters()
        {
            return instance.parameters;
        }

        /// <summary>
        /// Find an parameter section using the section id
        /// </summary>
        /// <param name="parameterID">Section id</param>
        /// <returns>the section found</returns>
        public static Parameter GetParameter(string parameterID)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ParametersManager>();
            }
            // List.Find returns null when no id matches, and the SetParameter and GetParameter_
            // callers check for that.
            return instance.parameters.Find(x => x.parameterID == parameterID);
        }
        /// <summary>
        /// Find an parameter section using the section id
        /// </summary>
        /// <typeparam name="T">The supported type are : Parameter, int, float, bool, string, DropdownParameter, SliderParameter</typeparam>
        /// <param name="parameterID">Section id</param>
        /// <returns>the section found</returns>
        public static object GetParameter<T>(string parameterID)
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ParametersManager>();
            }
            // For T = Parameter a missing id returns null. Every other branch calls a method on
            // section, so the id must exist. Values come back boxed, so GetParameter<int> returns
            // an int inside an object, and a type not in this list returns null.
            Parameter section = instance.parameters.Find(x => x.parameterID == parameterID);
            if (typeof(T) == typeof(Parameter))
            {
                return section;
            }
            else if (typeof(T) == typeof(int))
            {
                return section.GetInt();
            }
            else if (typeof(T) == typeof(float))
            {
                return section.GetFloat();
            }
            else if (typeof(T) == typeof(bool))
            {
                return section.GetBool();
            }
            else if (typeof(T) == typeof(string))
            {
                return section.GetString();
            }
            else if (typeof(T) == typeof(DropdownParameter))
            {
                return section.GetDropdown();
            }
            else if (typeof(T) == typeof(SliderParameter))
            {
                return section.GetSlider();
            }
            return null;
        }

        /// <summary>
        /// A missing id gives the type's default here and in the getters below: 0, 0f, false, or
        /// null for the reference types.
        /// </summary>
        public static int GetParameter_Int(string parameterID)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                return p.valueInt;
            return 0;
        }
        public static float GetParameter_Float(string parameterID)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                return p.valueFloat;
            return 0;
        }
        public static bool GetParameter_Bool(string parameterID)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                return p.valueBool;
            return false;
        }
        public static string GetParameter_String(string parameterID)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                return p.valueString;
            return null;
        }
        public static SliderParameter GetParameter_Slider(string parameterID)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                return p.valueSlider;
            return null;
        }
        public static DropdownParameter GetParameter_Dropdown(string parameterID)
        {
            Parameter p = GetParameter(parameterID);
            if (p != null)
                return p.valueDropdown;
            return null;
        }
    }

    /// <summary>
    /// Holds a slot for every supported type at once. Nothing here checks parameterType against the
    /// slot being read or written, so callers must choose the right accessor.
    /// </summary>
    [Serializable]
    public class Parameter
    {
        public string parameterID;

        public TranslatedTermList parameterName;
        public enum ParameterType
        {
            INT,
            FLOAT,
            BOOL,
            STRING,
            DROPDOWN,
            SLIDER

        }
        public ParameterType parameterType;
        public int valueInt;
        public float valueFloat;
        public bool valueBool;
        public string valueString;
        public DropdownParameter valueDropdown;
        public SliderParameter valueSlider;

        /// <summary>
        /// The declaration order must match the array in GetSuffixes, because the enum's integer
        /// value is used as the index.
        /// </summary>
        public enum Suffixe
        {
            NONE,
            DISTANCE_M,
            DISTANCE_CM,
            ANGLE_DEG,
            TEMPS_S,
            PERCENTAGE,
            VITESSE_KM_H,
            VITESSE_M_S,
            POIDS_KG,
            UNITE_ARBITRAIRE
        }

        public Suffixe parameterSuffixe;

        public int GetInt()
        {
            return valueInt;
        }

        public void SetInt(int value)
        {
            valueInt = value;
        }

        public float GetFloat()
        {
            return valueFloat;
        }

        public void SetFloat(float value)
        {
            valueFloat = value;
        }

        public bool GetBool()
        {
            return valueBool;
        }

        public void SetBool(bool value)
        {
            valueBool = value;
        }

        public string GetString()
        {
            return valueString;
        }

        public void SetString(string value)
        {
            valueString = value;
        }

        public DropdownParameter GetDropdown()
        {
            return valueDropdown;
        }

        public void SetDropdown(DropdownParameter value)
        {
            valueDropdown = value;
        }
        public SliderParameter GetSlider()
        {
            return valueSlider;
        }

        public void SetSlider(SliderParameter value)
        {
            valueSlider = value;
        }


        public static string[] GetSuffixes()
        {
            // A new array is built on each call, and NONE maps to a single space rather than an
            // empty string.
            return new string[]
            {
                " ",
                "m",
                "cm",
                "°",
                "s",
                "%",
                "km∕h",
                "m∕s",
                "kg",
                "UA"
            };
        }

        public static string GetSuffixe(Suffixe suffixe)
        {
            // Guards against an integer cast past the end of the array. Example: (Suffixe)12
            // yields an empty string, while PERCENTAGE (5) yields "%".
            if((int)suffixe < GetSuffixes().Length)
            {
                return GetSuffixes()[(int)suffixe];
            }
            else
            {
                return "";
            }
        }

        public string GetSuffixe()
        {
            // Same lookup as the static overload, applied to this parameter's own suffix.
            if ((int)parameterSuffixe < GetSuffixes().Length)
            {
                return GetSuffixes()[(int)parameterSuffixe];
            }
            else
            {
                return "";
            }
        }
    }
    
}
