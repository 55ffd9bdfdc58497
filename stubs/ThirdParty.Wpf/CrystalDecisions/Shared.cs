// Stand-in for Crystal Reports' shared parameter and logon types (CrystalDecisions.Shared):
// parameter values (discrete and range), their collection, and table logon information.
using System.Collections;
using System.Collections.Generic;

namespace CrystalDecisions.Shared
{
    public enum ParameterValueKind
    {
        BooleanParameter,
        CurrencyParameter,
        DateParameter,
        DateTimeParameter,
        NumberParameter,
        StringParameter,
        TimeParameter
    }

    public enum DiscreteOrRangeKind
    {
        DiscreteValue,
        RangeValue
    }

    public abstract class ParameterValue
    {
        public abstract bool IsRange { get; }
    }

    public class ParameterDiscreteValue : ParameterValue
    {
        public object Value { get; set; }

        public override bool IsRange
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Crystal's ParameterRangeValue also has LowerBoundType and UpperBoundType, which mark each
    /// end as inclusive, exclusive or open; this stub keeps only the two values.
    /// </summary>
    public class ParameterRangeValue : ParameterValue
    {
        public object StartValue { get; set; }
        public object EndValue { get; set; }

        public override bool IsRange
        {
            get { return true; }
        }
    }

    public class ParameterValues : IEnumerable<ParameterValue>
    {
        private readonly List<ParameterValue> _values = new List<ParameterValue>();

        public int Count
        {
            get { return _values.Count; }
        }

        public void Add(ParameterValue value)
        {
            _values.Add(value);
        }

        /// <summary>Adds a discrete value.</summary>
        public void AddValue(object value)
        {
            _values.Add(new ParameterDiscreteValue { Value = value });
        }

        public void Clear()
        {
            _values.Clear();
        }

        public IEnumerator<ParameterValue> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Crystal's ConnectionInfo also holds the server, the database and the connection type; this
    /// stub keeps only the user name and the password.
    /// </summary>
    public class ConnectionInfo
    {
        public string UserID { get; set; }
        public string Password { get; set; }
    }

    public class TableLogOnInfo
    {
        public TableLogOnInfo()
        {
            ConnectionInfo = new ConnectionInfo();
        }

        public ConnectionInfo ConnectionInfo { get; set; }
    }
}
