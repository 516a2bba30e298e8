// Kernel namespaces the interface files import for types this wrapper build does not use.
namespace ZalviRio.Back { }
namespace ZalviRio.TGeo { }
namespace ZalviRio.Tuple { }
namespace ZalviRio.Surf { }
namespace ZalviRio.Graph { }
namespace ZalviRio.Front { }
namespace ZalviRio.Body { }
