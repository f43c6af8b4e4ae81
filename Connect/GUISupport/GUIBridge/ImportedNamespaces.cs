// Namespaces that organizer files import but take nothing from; declared so the imports resolve.
namespace Connect.GUISupport.GUIBridge { }
namespace Connect.GUISupport.ProfileEditor { }
namespace Connect.Common.Models { }
namespace Connect.Utilities.Logging { }
namespace Connect.Items.Types { }
namespace Connect.Extensions { }
namespace Connect.Extensions.UniRx { }
