/*
 * Hands out one lazily created repository per type. Factories are registered by type; the first
 * Resolve for a type runs its factory, sets the repository's Locator to this locator and caches it
 * for all later calls.
 */
using System;
using System.Collections.Generic;

namespace Structure.Repositories{
    internal class RepositoryLocator
    {
        private Dictionary<Type, Func<DataRepository>> _functions;
        private Dictionary<Type, DataRepository> _repositories;

        public RepositoryLocator()
        {
            Reset();
        }

        private void Reset()
        {
            _repositories = new Dictionary<Type, DataRepository>();
            _functions = new Dictionary<Type, Func<DataRepository>>();
        }

        /// <summary>
        /// A second registration for the same type is ignored, so the first factory wins.
        /// </summary>
        public void Register<T>(Func<T> resolver) where T: DataRepository
        {
            if (!_functions.ContainsKey(typeof (T)))
                _functions.Add(typeof (T), resolver);
        }

        public T Resolve<T>() where T : DataRepository
        {
            Type type = typeof (T);

            if (_repositories.TryGetValue(type, out var dataRepo))
            {
                return (T) dataRepo;
            }

            // For a type that was never registered, the dictionary indexer throws
            // KeyNotFoundException.
            T repo = (T) _functions[type]();
            repo.Locator = this;
            _repositories[type] = repo;

            return repo;
        }
    }

}
