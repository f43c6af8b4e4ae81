// Small replacement of UniRx's API written for this project (not UniRx's code): namespaces the code imports or aliases.
namespace UniRx.Operators
{
    // `using UniRx.Operators;` only needs the namespace to exist.
    internal static class OperatorsNamespace { }
}

namespace UniRx.Extensions
{
    // `using Extensions = UniRx.Extensions;` only needs the namespace to exist.
    internal static class ExtensionsNamespace { }
}
