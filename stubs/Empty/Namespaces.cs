// Plain stand-ins written for this project: namespaces the project imports without using anything from them (DynamicTextManager, Unity UI).
namespace DynamicTextManager { internal static class Placeholder { } }

namespace UnityEngine.UI { internal static class Placeholder { } }

namespace UnityEngine.UI.ProceduralImage { internal static class Placeholder { } }
