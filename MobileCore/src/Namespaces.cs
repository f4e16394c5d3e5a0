// Espaces de noms que des fichiers importent sans rien y prendre : chacun a besoin d'un type pour
// exister, sinon "using" échoue.

namespace Mobile.Core.Cache { internal static class NamespaceDoc { } }
namespace Mobile.Core.Exceptions { internal static class NamespaceDoc { } }
namespace Mobile.Core.Http { internal static class NamespaceDoc { } }
namespace Mobile.Core.Interfaces.WebServices { internal static class NamespaceDoc { } }
namespace Mobile.Core.Logging { internal static class NamespaceDoc { } }
namespace Mobile.Core.Models.ApisResults { internal static class NamespaceDoc { } }
namespace Mobile.Core.Models.FileSystem { internal static class NamespaceDoc { } }
namespace Mobile.Core.Models.Local { internal static class NamespaceDoc { } }
namespace Mobile.Core.MonRdv { internal static class NamespaceDoc { } }
namespace Mobile.Core.Statics { internal static class NamespaceDoc { } }
namespace Mobile.Core.ViewModels { internal static class NamespaceDoc { } }
namespace Mobile.Core.Views.Attributes { internal static class NamespaceDoc { } }
namespace Mobile.Core.Views.Extensions { internal static class NamespaceDoc { } }
namespace Mobile.Core.Views.I18N { internal static class NamespaceDoc { } }
namespace Mobile.Core.Views.UserControls { internal static class NamespaceDoc { } }
namespace Mobile.Maui.Helpers { internal static class NamespaceDoc { } }
