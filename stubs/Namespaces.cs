// Stand-in: namespaces of the maker's libraries that src imports but whose types it does not use
// (yet); an internal marker type makes each namespace exist.
namespace NZipLib { internal static class Marker { } }
namespace FT.ConstantsBL { internal static class Marker { } }
namespace FT.PGBL { internal static class Marker { } }
namespace FT.eBuzzBL { internal static class Marker { } }
namespace PGBL { internal static class Marker { } }
namespace SLDataContracts { internal static class Marker { } }
namespace CYTAVIO.WebServiceSL { internal static class Marker { } }
namespace FT.Encryption { internal static class Marker { } }
namespace FT.GenericDBManipulation { internal static class Marker { } }
namespace FT.DataAccessBL { internal static class Marker { } }
namespace eBuzzBL { internal static class Marker { } }
namespace FT.Web.UserSession { internal static class Marker { } }
namespace MSGSender { internal static class Marker { } }
namespace FIXHandler { internal static class Marker { } }
namespace FT.UtilityBL { internal static class Marker { } }
namespace FT.DataContracts.Trading { internal static class Marker { } }
namespace FT.EbuzzBL { internal static class Marker { } }
namespace FT.BL { internal static class Marker { } }
namespace NetNetSL.eCommunique { internal static class Marker { } }
namespace NetNetSL.eCommunique.Strategy { internal static class Marker { } }
// The generic library's enums, imported with using static (EQSIPDataFetcher.cs); none of them is used yet.
namespace FT.GenericBL { public static class Enums { } }
namespace GenericDBManipulation { internal static class Marker { } }
namespace SLDataContracts.GenericBL { internal static class Marker { } }
