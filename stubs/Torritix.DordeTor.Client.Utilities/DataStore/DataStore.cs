// Stand-in for the absent product data store (Torritix.DordeTor.Client.DataStore): a unit of work over SQLite through NHibernate and the FluentNHibernate maps of an assembly.
using System.Collections.Concurrent;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Linq;
using NHibernate.Tool.hbm2ddl;
using Torritix.DordeTor.Client.Logger;

namespace Torritix.DordeTor.Client.DataStore
{
    /// <summary>
    /// Where relative database file names resolve; the host sets it to its data folder.
    /// </summary>
    public static class DataStoreSettings
    {
        public static string DataFolder { get; set; } = AppContext.BaseDirectory;
    }

    public interface IRepository<TEntity> where TEntity : class
    {
        IEnumerable<TEntity> Read();
        void Create(TEntity entity);
        void Create(IEnumerable<TEntity> entities);
        void Delete(TEntity entity);
        void Delete(IEnumerable<TEntity> entities);
    }

    public interface IUnitOfWork<T>
    {
        void BeginTransaction();
        void CommitTransaction();
        void RollbackTransaction();
        IRepository<TEntity> Repository<TEntity>() where TEntity : class;
        bool CheckIfColumnExists(string tableName, string columnName);
        bool RunSqlQuery(string sqlQuery);
        void DisposeUnitOfWork();
    }

    /// <summary>
    /// One session on the database file; <typeparamref name="T"/> names the assembly whose maps make the schema.
    /// </summary>
    public class UnitOfWork<T> : IUnitOfWork<T>
    {
        private static readonly ConcurrentDictionary<string, ISessionFactory> SessionFactories = new(StringComparer.OrdinalIgnoreCase);
        private readonly ILogger Logger = LogManager.GetLogger(typeof(UnitOfWork<T>));
        private readonly object _syncObj = new();
        private readonly string _dbFilePath;
        private ISession _session;
        private ITransaction _transaction;

        public UnitOfWork(string dbFilePath, bool isReadOnly)
        {
            _dbFilePath = Path.GetFullPath(Path.Combine(DataStoreSettings.DataFolder, dbFilePath));
            _session = SessionFactories.GetOrAdd(typeof(T).Assembly.FullName + "|" + _dbFilePath, _ => CreateSessionFactory()).OpenSession();
        }

        private ISessionFactory CreateSessionFactory()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_dbFilePath));
            return Fluently.Configure()
                .Database(SQLiteConfiguration.Standard.UsingFile(_dbFilePath))
                .Mappings(m => m.FluentMappings.AddFromAssembly(typeof(T).Assembly))
                .ExposeConfiguration(cfg =>
                {
                    cfg.SetProperty(NHibernate.Cfg.Environment.Hbm2ddlKeyWords, "none");
                    new SchemaUpdate(cfg).Execute(false, true);
                })
                .BuildSessionFactory();
        }

        public void BeginTransaction()
        {
            lock (_syncObj)
            {
                if (_transaction == null || !_transaction.IsActive)
                {
                    _transaction = _session.BeginTransaction();
                }
            }
        }

        public void CommitTransaction()
        {
            lock (_syncObj)
            {
                if (_transaction != null && _transaction.IsActive)
                {
                    _transaction.Commit();
                }
                else
                {
                    _session.Flush();
                }
                _transaction = null;
            }
        }

        public void RollbackTransaction()
        {
            lock (_syncObj)
            {
                if (_transaction != null && _transaction.IsActive)
                {
                    _transaction.Rollback();
                    _session.Clear();
                }
                _transaction = null;
            }
        }

        public IRepository<TEntity> Repository<TEntity>() where TEntity : class
        {
            return new Repository<TEntity>(_session, _syncObj);
        }

        public bool CheckIfColumnExists(string tableName, string columnName)
        {
            lock (_syncObj)
            {
                var columns = _session.CreateSQLQuery($"PRAGMA table_info({tableName})").List<object[]>();
                return columns.Any(column => string.Equals(Convert.ToString(column[1]), columnName, StringComparison.OrdinalIgnoreCase));
            }
        }

        public bool RunSqlQuery(string sqlQuery)
        {
            lock (_syncObj)
            {
                try
                {
                    _session.CreateSQLQuery(sqlQuery).ExecuteUpdate();
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Error($"Running '{sqlQuery}' on {_dbFilePath} failed: {ex.Message}");
                    return false;
                }
            }
        }

        /// <summary>
        /// Rows a select returns (reached by ScriptUtilityProvider.ProcessDordeTorDbRead by reflection).
        /// </summary>
        public List<object> RunSqlSelectQuery(string sqlQuery)
        {
            lock (_syncObj)
            {
                return _session.CreateSQLQuery(sqlQuery).List<object>().ToList();
            }
        }

        public void DisposeUnitOfWork()
        {
            lock (_syncObj)
            {
                _session?.Dispose();
                _session = null;
                if (SessionFactories.TryRemove(typeof(T).Assembly.FullName + "|" + _dbFilePath, out ISessionFactory sessionFactory))
                {
                    sessionFactory.Dispose();
                }
                System.Data.SQLite.SQLiteConnection.ClearAllPools();
            }
        }
    }

    /// <summary>
    /// Entities of one type in a unit of work's session.
    /// </summary>
    public class Repository<TEntity> : IRepository<TEntity> where TEntity : class
    {
        private readonly ISession _session;
        private readonly object _syncObj;

        public Repository(ISession session, object syncObj)
        {
            _session = session;
            _syncObj = syncObj;
        }

        public IEnumerable<TEntity> Read()
        {
            lock (_syncObj)
            {
                return _session.Query<TEntity>().ToList();
            }
        }

        public void Create(TEntity entity)
        {
            lock (_syncObj)
            {
                _session.Save(entity);
            }
        }

        public void Create(IEnumerable<TEntity> entities)
        {
            foreach (TEntity entity in entities ?? Enumerable.Empty<TEntity>())
            {
                Create(entity);
            }
        }

        public void Delete(TEntity entity)
        {
            if (entity == null)
            {
                return;
            }
            lock (_syncObj)
            {
                _session.Delete(entity);
            }
        }

        public void Delete(IEnumerable<TEntity> entities)
        {
            foreach (TEntity entity in entities?.ToList() ?? new List<TEntity>())
            {
                Delete(entity);
            }
        }
    }

    // The plug-in imports this namespace but uses none of its types.
    namespace Contracts
    {
        public static class ImportedNamespace
        {
        }
    }
}
