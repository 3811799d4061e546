// Stand-in for platform namespaces that 004 imports but takes nothing from (Microsoft.Phone.Notification,
// Microsoft.Phone.BackgroundTransfer, System.Windows.Controls.Primitives): each only has to exist.
namespace System.Windows.Controls.Primitives { internal static class PrimitivesNamespace { } }
namespace Microsoft.Phone.Notification { internal static class NotificationNamespace { } }
namespace Microsoft.Phone.BackgroundTransfer { internal static class BackgroundTransferNamespace { } }
