// Stands in for the Access (Jet/ACE) engine, which does not exist outside Windows: a transaction on
// the SQLite file that holds an Access database's tables.
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace DradaVia.ED.Gov.Stubs
{
    /// <summary>
    /// Transaction on a <see cref="JetConnection"/>
    /// </summary>
    public sealed class JetTransaction : DbTransaction
    {
        /// <summary>Connection the transaction runs on</summary>
        private readonly JetConnection connection;

        /// <summary>Level asked for</summary>
        private readonly IsolationLevel level;

        /// <summary>
        /// Wraps a started SQLite transaction
        /// </summary>
        /// <param name="connection">The connection</param>
        /// <param name="inner">The SQLite transaction</param>
        /// <param name="level">The level asked for</param>
        internal JetTransaction(JetConnection connection, SqliteTransaction inner, IsolationLevel level)
        {
            this.connection = connection;
            this.level = level;
            Inner = inner;
        }

        /// <inheritdoc/>
        public override IsolationLevel IsolationLevel => level;

        /// <summary>Gets the SQLite transaction</summary>
        internal SqliteTransaction Inner { get; }

        /// <summary>Gets a value indicating whether the transaction was committed or rolled back</summary>
        internal bool IsCompleted { get; private set; }

        /// <inheritdoc/>
        protected override DbConnection DbConnection => connection;

        /// <inheritdoc/>
        public override void Commit()
        {
            Inner.Commit();
            IsCompleted = true;
        }

        /// <inheritdoc/>
        public override void Rollback()
        {
            Inner.Rollback();
            IsCompleted = true;
        }

        /// <inheritdoc/>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
                IsCompleted = true;
            }

            base.Dispose(disposing);
        }
    }
}
