/*
 * Wraps an NHibernate session in a context offering add, remove and LINQ-queryable sets. Query
 * hands out DbSet wrappers that forward IQueryable members to session.Query and add id lookups.
 * Inserts go through NHibernateSucks, while deletes call the session directly. Nothing here opens
 * or commits transactions; callers own the session's lifetime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Connect.Persistence.Internal;
using Connect.Utilities.ExtensionMethods;
using NHibernate;
using NHibernate.Linq;

namespace Connect.Persistence.Types {
    public abstract class DbContext {
        /// <summary>
        /// Null until the owner assigns it; Query and all add/remove calls dereference it.
        /// </summary>
        internal ISession Session { get; set; }

        /// <summary>
        /// Builds a new wrapper each call, so sets from one context share this session.
        /// </summary>
        internal DbSet<T> Query<T>() where T : Entity {
            return new DbSet<T>(Session);
        }

        public void Add<T>(T entity) where T : Entity {
            NHibernateSucks.InsertOrUpdate(Session, entity);
        }

        public void AddRange<T>(IEnumerable<T> entities) where T : Entity {
            // Adds each element in enumeration order; one that fails stops the rest.
            entities.ForEach(Add);
        }

        public void Remove<T>(T entity) where T : Entity {
            Session.Delete(entity);
        }

        public void RemoveRange<T>(IEnumerable<T> entities) where T : Entity {
            entities.ForEach(Remove);
        }

        public class DbSet<T> : IQueryable<T> where T : Entity {
            private readonly ISession _session;
            private readonly IQueryable<T> _query;

            internal DbSet(ISession session) {
                _session = session;
                // Captured once at construction; LINQ operators compose onto this expression
                // through Provider.
                _query = session.Query<T>();
            }

            public IEnumerator<T> GetEnumerator() {
                return _query.GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return _query.GetEnumerator();
            }

            public Type ElementType => _query.ElementType;
            public Expression Expression => _query.Expression;
            public IQueryProvider Provider => _query.Provider;

            /// <summary>
            /// ISession.Get returns null when no row has this id.
            /// </summary>
            public T Find<TID>(TID id) {
                return _session.Get<T>(id);
            }

            /// <summary>
            /// The factory runs only when the id is absent, and its result goes through Insert
            /// rather than InsertOrUpdate.
            /// </summary>
            public T FindOrAdd<TID>(TID id, Func<T> factoryFunc) {
                var result = Find(id);
                if (result != null) return result;

                result = factoryFunc();
                NHibernateSucks.Insert(_session, result);
                return result;
            }

            public T FindOrAdd(Expression<Func<T, bool>> singlePredicate, Func<T> factoryFunc) {
                // SingleOrDefault throws when more than one entity matches the predicate.
                var result = this.SingleOrDefault(singlePredicate);
                if (result != null) return result;

                result = factoryFunc();
                NHibernateSucks.Insert(_session, result);
                return result;
            }

            /// <summary>
            /// Does nothing when the id is not found.
            /// </summary>
            public void Remove<TID>(TID id) {
                var entity = Find(id);
                if (entity != null) _session.Delete(entity);
            }
        }
    }
}
