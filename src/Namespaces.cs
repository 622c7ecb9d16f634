// using で参照されるだけの名前空間
namespace Game.Network { }
namespace Game.Network.VO { }
namespace Game.Component { }
namespace Game.Application.InAppPurchase { }
namespace Game.Application.Param { }
namespace Game.DataStore.Stores { }
namespace Game.System.Accessor { }
namespace Game.System.Http.Network { }
namespace Game.Application.Master { }
namespace Game.Application.Save { }
namespace Game.Application.Stage { }
namespace Game.Application.Database { }
namespace Game.Application.Model { }
namespace Mr { }
namespace SimpleJsonParser { }
namespace BackendDefinitions { }
