// Namespaces that files import (TutorialManager, YesNoDinoTutorial, PanelRoulette) but use nothing from.
namespace DinoHunter.Models.Entity { }
namespace DinoHunter.Models.Items { }
namespace DinoHunter.Models.Proto { }
namespace DinoHunter.Database.Localization { }
namespace Survival.Interface.Game.Gift { }
namespace BelnoFen.Object { }
namespace Survival.Data { }
