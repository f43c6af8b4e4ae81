/*
 * Declares two empty marker attributes carrying no data or usage restrictions.
 */
using System;

namespace Connect.Persistence.Internal {
    public class KeyAttribute : Attribute {
    }

    public class IndexAttribute : Attribute {
    }
}
