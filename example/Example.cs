// Plays the game: loads the module that SubModule.xml names and opens its screens.
using System;
using System.Linq;
using System.Xml.Linq;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.CampaignSystem.ViewModelCollection.CharacterDeveloper;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;

Example.LoadModule();
var party = Example.OpenPartyScreen();
// Reads the field on each call, so a list swapped into TransferableTroops after construction is
// shown too.
string Movable() => string.Join(", ", party.TransferableTroops.Select(troop => troop.Name));
Console.WriteLine("Movable before: " + Movable());
Example.Raise(TutorialContexts.PartyScreen);
Console.WriteLine("Movable after: " + Movable());
foreach (var entry in Example.OpenCharacterScreen().HeroList)
{
    // With no unspent points the focus check is false whatever the amount, so one point is set to
    // let the amount decide.
    entry.UnspentCharacterPoints = 1;
    Console.WriteLine($"{entry.Hero.Name}: {entry.GetType().Name}, 4 focus: {entry.CanAddFocusToSkillWithFocusAmount(4)}, 5 focus: {entry.CanAddFocusToSkillWithFocusAmount(5)}");
}

public static class Example
{
    public static void LoadModule()
    {
        var manifest = XElement.Load(AppContext.BaseDirectory + "SubModule.xml");
        string Value(string name) => (string)manifest.Descendants(name).First().Attribute("value");
        var module = (MBSubModuleBase)System.Reflection.Assembly.LoadFrom(AppContext.BaseDirectory + Value("DLLName")).CreateInstance(Value("SubModuleClassType"));
        module.OnSubModuleLoad();
        // Game.Current is set before OnGameStart runs, so behaviors that register events during
        // that call reach this game's event manager.
        module.OnGameStart(Game.Current = new Game(), new CampaignGameStarter());
    }

    public static PartyVM OpenPartyScreen(string movieName = "PartyScreen")
    {
        CharacterObject scout = Hero("Scout"), surgeon = Hero("Surgeon"), mainLeader = Hero("Main leader"), clanLeader = Hero("Clan leader");
        PartyScreenManager.PartyScreenLogic = new PartyScreenLogic
        {
            LeftPartyLeader = mainLeader,
            RightPartyLeader = clanLeader,
            LeftOwnerParty = new PartyBase { MobileParty = new MobileParty { EffectiveScout = scout.HeroObject }, Troops = { mainLeader, scout, new CharacterObject { Name = "Recruit" } } },
            RightOwnerParty = new PartyBase { MobileParty = new MobileParty { EffectiveSurgeon = surgeon.HeroObject }, Troops = { clanLeader, surgeon, Hero("Free hero") } }
        };
        PartyScreenManager.Instance.CurrentMode = PartyScreenMode.TroopsManage;
        // Built only after PartyScreenLogic is set, since its constructor filters the troops once,
        // using whatever delegate the logic holds at that moment.
        var party = new PartyVM();
        ScreenManager.FocusedLayer = new GauntletLayer();
        ScreenManager.FocusedLayer.LoadMovie(movieName, party);
        return party;
    }

    public static CharacterDeveloperVM OpenCharacterScreen()
    {
        var developer = new CharacterDeveloperVM(new Hero { Name = "Ana" }, new Hero { Name = "Borin" });
        ScreenManager.FocusedLayer.LoadMovie("CharacterDeveloper", developer);
        Raise(TutorialContexts.CharacterScreen);
        return developer;
    }

    public static void Raise(TutorialContexts context) => Game.Current.EventManager.TriggerEvent(new TutorialContextChangedEvent { NewContext = context });

    private static CharacterObject Hero(string name) => new CharacterObject { Name = name, HeroObject = new Hero { Name = name } };
}
