// Namespaces that profile files import but take nothing from; declared so the imports resolve.
namespace Connect.Shared.ProtoMessages.Files { }
namespace Connect.Shared.ProtoMessages.User { }
namespace Connect.Shared.Status { }
