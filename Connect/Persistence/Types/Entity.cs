/*
 * Base type for persisted entities, holding a one-way transient flag that can be set but never
 * cleared.
 */
namespace Connect.Persistence.Types {
    public abstract class Entity {
        private bool _transient = false;

        public void MarkAsTransient() {
            _transient = true;
        }

        public bool IsTransient => _transient;
    }
}
