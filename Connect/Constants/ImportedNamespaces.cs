// Namespaces that messenger files import but take nothing from; declared so the imports resolve.
namespace Connect.Constants { }
namespace Connect.Localization { }
namespace Connect.Utilities.ExtensionMethods.Maybe { }
