// Stand-in for the PaintDotNet editor's property system, which no registry serves: only the members
// that the plug-in and the stand-in host program call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PaintDotNet.PropertySystem
{
    /// <summary>
    /// A named setting with its default and, where it has one, its range; a value outside the range is refused.
    /// </summary>
    public class Property
    {
        private object value;

        /// <summary>
        /// The constructor is public in this stub, so a plain Property can be built, as the host
        /// does for the dialog window's settings. In Paint.NET, Property is abstract and only its
        /// typed subclasses can be created.
        /// </summary>
        public Property(object name, object defaultValue, object minValue = null, object maxValue = null)
        {
            Name = name.ToString();
            DefaultValue = defaultValue;
            MinValue = minValue;
            MaxValue = maxValue;
            value = defaultValue;
        }

        public string Name { get; }

        public object DefaultValue { get; }

        public object MinValue { get; }

        public object MaxValue { get; }

        public object Value
        {
            get { return value; }
            set
            {
                if (value == null || value.GetType() != DefaultValue.GetType())
                    throw new ArgumentException(Name + " takes a value of type " + DefaultValue.GetType().Name);
                if (MinValue != null && !IsInRange(value))
                    throw new ArgumentOutOfRangeException(Name, value, Name + " lies between " + MinValue + " and " + MaxValue);
                this.value = value;
            }
        }

        protected virtual bool IsInRange(object value)
        {
            return Comparer.Default.Compare(value, MinValue) >= 0 && Comparer.Default.Compare(value, MaxValue) <= 0;
        }
    }

    public abstract class Property<T> : Property
    {
        protected Property(object name, T defaultValue, object minValue, object maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }

        public new T Value
        {
            get { return (T)base.Value; }
            set { base.Value = value; }
        }
    }

    public sealed class DoubleProperty : Property<double>
    {
        public DoubleProperty(object name, double defaultValue, double minValue, double maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class Int32Property : Property<int>
    {
        public Int32Property(object name, int defaultValue, int minValue, int maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }
    }

    public sealed class BooleanProperty : Property<bool>
    {
        public BooleanProperty(object name, bool defaultValue)
            : base(name, defaultValue, null, null)
        {
        }
    }

    public sealed class DoubleVectorProperty : Property<Pair<double, double>>
    {
        public DoubleVectorProperty(object name, Pair<double, double> defaultValue, Pair<double, double> minValue, Pair<double, double> maxValue)
            : base(name, defaultValue, minValue, maxValue)
        {
        }

        protected override bool IsInRange(object value)
        {
            Pair<double, double> v = (Pair<double, double>)value, min = (Pair<double, double>)MinValue, max = (Pair<double, double>)MaxValue;
            return v.First >= min.First && v.First <= max.First && v.Second >= min.Second && v.Second <= max.Second;
        }
    }

    public sealed class PropertyCollection : IEnumerable<Property>
    {
        private readonly List<Property> properties;

        public PropertyCollection(IEnumerable<Property> properties)
        {
            this.properties = properties.ToList();
        }

        public Property this[object name]
        {
            get { return properties.Single(p => p.Name == name.ToString()); }
        }

        public IEnumerator<Property> GetEnumerator()
        {
            return properties.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
