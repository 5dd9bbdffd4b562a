// Stand-ins for asset namespaces the game names in a using but takes nothing from: I2 Localization
// (I2.Loc), RotaryHeart's SerializableDictionary, MEC (MovementEffects), Highlighting System,
// IosGoodies (DeadMosquito.IosGoodies) and io.fabel.search.requests. A namespace reaches another
// assembly only through a type, hence one marker each.
namespace I2.Loc { internal static class NamespaceMarker { } }
namespace RotaryHeart.Lib.SerializableDictionary { internal static class NamespaceMarker { } }
namespace MovementEffects { internal static class NamespaceMarker { } }
namespace HighlightingSystem { internal static class NamespaceMarker { } }
namespace DeadMosquito.IosGoodies { internal static class NamespaceMarker { } }
namespace io.fabel.search.requests { internal static class NamespaceMarker { } }
