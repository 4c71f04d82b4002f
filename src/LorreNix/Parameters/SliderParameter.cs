/*
 * Holds a slider parameter's current value as one float.
 */
using System;

namespace LorreNix.Parameters
{
    [Serializable]
    public class SliderParameter
    {
        public float value;
    }
}
