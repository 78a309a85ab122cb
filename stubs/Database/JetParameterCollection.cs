// Stands in for the Access (Jet/ACE) engine, which does not exist outside Windows: the parameters of a
// command kept in order, as OleDb keeps them, even when several share a name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Parameters of a <see cref="JetCommand"/>, bound by position
    /// </summary>
    public sealed class JetParameterCollection : DbParameterCollection
    {
        /// <summary>The parameters in order</summary>
        private readonly List<DbParameter> items = new List<DbParameter>();

        /// <inheritdoc/>
        public override int Count => items.Count;

        /// <inheritdoc/>
        public override object SyncRoot => ((ICollection)items).SyncRoot;

        /// <inheritdoc/>
        public override int Add(object value)
        {
            items.Add((DbParameter)value);
            return items.Count - 1;
        }

        /// <inheritdoc/>
        public override void AddRange(Array values)
        {
            foreach (object value in values)
            {
                Add(value);
            }
        }

        /// <inheritdoc/>
        public override void Clear() => items.Clear();

        /// <inheritdoc/>
        public override bool Contains(object value) => items.Contains(value as DbParameter);

        /// <inheritdoc/>
        public override bool Contains(string value) => IndexOf(value) >= 0;

        /// <inheritdoc/>
        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);

        /// <inheritdoc/>
        public override IEnumerator GetEnumerator() => items.GetEnumerator();

        /// <inheritdoc/>
        public override int IndexOf(object value) => items.IndexOf(value as DbParameter);

        /// <inheritdoc/>
        public override int IndexOf(string parameterName) => items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));

        /// <inheritdoc/>
        public override void Insert(int index, object value) => items.Insert(index, (DbParameter)value);

        /// <inheritdoc/>
        public override void Remove(object value) => items.Remove(value as DbParameter);

        /// <inheritdoc/>
        public override void RemoveAt(int index) => items.RemoveAt(index);

        /// <inheritdoc/>
        public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));

        /// <inheritdoc/>
        protected override DbParameter GetParameter(int index) => items[index];

        /// <inheritdoc/>
        protected override DbParameter GetParameter(string parameterName) => items.FirstOrDefault(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));

        /// <inheritdoc/>
        protected override void SetParameter(int index, DbParameter value) => items[index] = value;

        /// <inheritdoc/>
        protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = value;
    }
}
