/*
 * Binds a UI Dropdown to a DropdownParameter in both directions by polling every frame, in play
 * mode and in edit mode. When ParametersManager controls it, Start takes the parameter from the
 * manager and fills the options in the current I2 language, and Update writes the parameter back
 * each frame. OnValueChanged fires whenever either side changes.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using System.Linq;

namespace LorreNix.Parameters
{
    [ExecuteInEditMode]
    public class DropdownBlock : MonoBehaviour
    {
        [HideInInspector] public bool controlledByParameterManager = false;
        [HideInInspector] public string parameterName = "";

        public DropdownParameter dropdownParameter;
        public Dropdown Dropdown_AttachedDropdown;

        [System.Serializable]
        public class UnityEventInt : UnityEvent<int> { }

        public UnityEventInt OnValueChanged;

        private int last_dropdownValue = -1;
        private int last_paramValue = -1;

        private void Start()
        {
            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                dropdownParameter = ParametersManager.GetParameter(parameterName).GetDropdown();
                Dropdown_AttachedDropdown.ClearOptions();
                Dropdown_AttachedDropdown.AddOptions(dropdownParameter.GetDropdownOptions(LocalizationManager.CurrentLanguage).ToList());
            }
        }

        private void Update()
        {
            // The value -1 marks the first frame, when the dropdown's value is pushed to the
            // parameter. A user pick is checked first, so if both sides change in the same frame
            // the dropdown wins. This block also updates last_paramValue, so the next check stays
            // quiet.
            if (last_dropdownValue == -1 || last_dropdownValue != Dropdown_AttachedDropdown.value)
            {
                last_dropdownValue = Dropdown_AttachedDropdown.value;
                last_paramValue = Dropdown_AttachedDropdown.value;

                dropdownParameter.value = Dropdown_AttachedDropdown.value;
                OnValueChanged.Invoke(Dropdown_AttachedDropdown.value);
            }

            // Picks up changes made to the parameter elsewhere. Example: both sides are at 3 and
            // the parameter is set to 1, so the dropdown is set to 1 and OnValueChanged receives
            // 1.
            if(last_paramValue == -1 || last_paramValue != dropdownParameter.value)
            {
                last_dropdownValue = dropdownParameter.value;
                last_paramValue = dropdownParameter.value;
                Dropdown_AttachedDropdown.value = dropdownParameter.value;
                OnValueChanged.Invoke(dropdownParameter.value);
            }

            if (controlledByParameterManager && ParametersManager.Exists(parameterName))
            {
                ParametersManager.SetParameter(parameterName, dropdownParameter);
            }
        }

        public int GetSelectedIndex() => Dropdown_AttachedDropdown.value;

        public void SetSelectedIndex(int index) => Dropdown_AttachedDropdown.value = index;

        internal int GetValue()
        {
            return Dropdown_AttachedDropdown.value;
        }

        internal string GetTextValue()
        {
            // The current value must index an existing option, so an empty option list throws
            // here.
            return Dropdown_AttachedDropdown.options[Dropdown_AttachedDropdown.value].text;
        }

        internal void SetValue(int v)
        {
            Dropdown_AttachedDropdown.value = v;
        }
    }
}
