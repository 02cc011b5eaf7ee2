// Stand-in for NationalInstruments.TestStand.Interop.API, the interop assembly of NI TestStand,
// the host program that loads TMS.Client.API on a Windows station. It declares only the members
// that TMS.Client.API calls, plus one plain in-memory PropertyObject. TestStand itself is not
// rebuilt here: its real objects are COM objects, which Marshal.ReleaseComObject expects.
using System;
using System.Collections.Generic;

namespace NationalInstruments.TestStand.Interop.API
{
    public interface Engine
    {
        double SecondsAtStartIn1970UniversalCoordinatedTime { get; }
    }

    public interface SequenceContext
    {
        Engine Engine { get; }
        PropertyObject AsPropertyObject();
    }

    public interface ArrayDimensions
    {
        int[] GetLowerBounds();
        int[] GetUpperBounds();
    }

    public interface PropertyObjectType
    {
        ArrayDimensions ArrayDimensions { get; }
    }

    public interface PropertyObject
    {
        string Name { get; }
        PropertyObjectType Type { get; }
        bool Exists(string lookupString, int options);
        string GetValString(string lookupString, int options);
        double GetValNumber(string lookupString, int options);
        PropertyObject GetPropertyObject(string lookupString, int options);
        PropertyObject GetPropertyObjectByOffset(int arrayOffset, int options);
    }

    /// <summary>
    /// A property object held in memory: values and sub-objects by their whole lookup string,
    /// and, when it is an array, its elements by offset.
    /// </summary>
    public class InMemoryPropertyObject : PropertyObject, PropertyObjectType, ArrayDimensions
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly List<PropertyObject> elements = new List<PropertyObject>();

        public InMemoryPropertyObject(string Name = "")
        {
            this.Name = Name;
        }

        public string Name { get; private set; }

        public PropertyObjectType Type { get { return this; } }

        ArrayDimensions PropertyObjectType.ArrayDimensions { get { return this; } }

        /// <summary>
        /// Sets a string, a number or a sub-object under its lookup string; returns this object.
        /// </summary>
        public InMemoryPropertyObject Set(string lookupString, object value)
        {
            values[lookupString] = value;
            return this;
        }

        public InMemoryPropertyObject AddElement(PropertyObject element)
        {
            elements.Add(element);
            return this;
        }

        public bool Exists(string lookupString, int options)
        {
            return values.ContainsKey(lookupString);
        }

        public string GetValString(string lookupString, int options)
        {
            return Convert.ToString(Get(lookupString));
        }

        public double GetValNumber(string lookupString, int options)
        {
            return Convert.ToDouble(Get(lookupString));
        }

        public PropertyObject GetPropertyObject(string lookupString, int options)
        {
            return (PropertyObject)Get(lookupString);
        }

        public PropertyObject GetPropertyObjectByOffset(int arrayOffset, int options)
        {
            return elements[arrayOffset];
        }

        public int[] GetLowerBounds()
        {
            return new int[] { 0 };
        }

        public int[] GetUpperBounds()
        {
            return new int[] { elements.Count - 1 };
        }

        private object Get(string lookupString)
        {
            object value;
            if (!values.TryGetValue(lookupString, out value))
                throw new KeyNotFoundException(string.Format("Unknown variable or property name '{0}'.", lookupString));
            return value;
        }
    }
}
