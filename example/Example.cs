// Plays the game's part: loads the module that SubModule.xml names and opens its screens.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;

Example.LoadModule();
PartyVM party = Example.OpenPartyScreen();
Console.WriteLine("Movable before: " + string.Join(", ", party.TransferableTroops.Select(troop => troop.Name)));
Example.Raise(TutorialContexts.PartyScreen);
Console.WriteLine("Movable after: " + string.Join(", ", party.TransferableTroops.Select(troop => troop.Name)));

public static class Example
{
    public static void LoadModule()
    {
        string folder = AppContext.BaseDirectory;
        XElement manifest = XElement.Load(Path.Combine(folder, "SubModule.xml"));
        string Value(string name) => (string)manifest.Descendants(name).First().Attribute("value");
        Assembly dll = Assembly.LoadFrom(Path.Combine(folder, Value("DLLName")));
        MBSubModuleBase module = (MBSubModuleBase)dll.CreateInstance(Value("SubModuleClassType"));
        module.OnSubModuleLoad();
        Game.Current = new Game();
        module.OnGameStart(Game.Current, new CampaignGameStarter());
    }

    public static PartyVM OpenPartyScreen(string movieName = "PartyScreen")
    {
        CharacterObject scout = Hero("Scout"), mainLeader = Hero("Main leader"), clanLeader = Hero("Clan leader");
        PartyScreenManager.PartyScreenLogic = new PartyScreenLogic
        {
            LeftPartyLeader = mainLeader,
            RightPartyLeader = clanLeader,
            LeftOwnerParty = new PartyBase { MobileParty = new MobileParty { EffectiveScout = scout.HeroObject }, Troops = { mainLeader, scout, new CharacterObject { Name = "Recruit" } } },
            RightOwnerParty = new PartyBase { MobileParty = new MobileParty(), Troops = { clanLeader, Hero("Free hero") } }
        };
        PartyScreenManager.Instance.CurrentMode = PartyScreenMode.TroopsManage;
        PartyVM party = new PartyVM();
        ScreenManager.FocusedLayer = new GauntletLayer();
        ((GauntletLayer)ScreenManager.FocusedLayer).LoadMovie(movieName, party);
        return party;
    }

    public static void Raise(TutorialContexts context) => Game.Current.EventManager.TriggerEvent(new TutorialContextChangedEvent { NewContext = context });

    private static CharacterObject Hero(string name) => new CharacterObject { Name = name, HeroObject = new Hero { Name = name } };
}
