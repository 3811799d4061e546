// Stand-in for platform namespaces that 004 imports but takes nothing from (Microsoft.Phone.Notification,
// Microsoft.Phone.BackgroundTransfer, System.Windows.Controls.Primitives), and 003 likewise
// (Microsoft.Phone.Marketplace, Microsoft.Phone.Info): each only has to exist.
namespace System.Windows.Controls.Primitives { internal static class PrimitivesNamespace { } }
namespace Microsoft.Phone.Notification { internal static class NotificationNamespace { } }
namespace Microsoft.Phone.BackgroundTransfer { internal static class BackgroundTransferNamespace { } }
namespace Microsoft.Phone.Marketplace { internal static class MarketplaceNamespace { } }
namespace Microsoft.Phone.Info { internal static class InfoNamespace { } }
