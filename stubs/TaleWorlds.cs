// A plain stand-in for the game's TaleWorlds.* assemblies, which no registry serves.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TaleWorlds.Core
{
    public class Game
    {
        public static Game Current;
        public EventManager EventManager = new EventManager();
    }

    public class EventManager
    {
        private readonly List<Delegate> _handlers = new List<Delegate>();

        public void RegisterEvent<T>(Action<T> handler) => _handlers.Add(handler);

        public void TriggerEvent<T>(T eve) => _handlers.OfType<Action<T>>().ToList().ForEach(handler => handler(eve));
    }

    public enum TutorialContexts { PartyScreen, CharacterScreen }

    public class TutorialContextChangedEvent
    {
        public TutorialContexts NewContext;
    }

    public abstract class MBSubModuleBase
    {
        public abstract void OnSubModuleLoad();

        public abstract void OnGameStart(Game game, CampaignSystem.CampaignGameStarter gameStarter);
    }
}

namespace TaleWorlds.CampaignSystem
{
    public class CampaignGameStarter
    {
        /// <summary>
        /// Registers the behavior's events at once, unlike the game, which collects behaviors and
        /// registers their events when the campaign starts.
        /// </summary>
        public void AddBehavior(CampaignBehaviorBase behavior) => behavior.RegisterEvents();
    }

    public abstract class CampaignBehaviorBase
    {
        public abstract void RegisterEvents();

        public abstract void SyncData(IDataStore dataStore);
    }

    public interface IDataStore
    {
    }

    public class Hero
    {
        public string Name;
    }

    public class CharacterObject
    {
        public string Name;
        public Hero HeroObject;
        public bool IsHero => HeroObject != null;
    }

    public class PartyBase
    {
        public MobileParty MobileParty;
        public List<CharacterObject> Troops = new List<CharacterObject>();
        public bool IsMobile => MobileParty != null;
    }

    public class MobileParty
    {
        public Hero EffectiveEngineer, EffectiveQuartermaster, EffectiveScout, EffectiveSurgeon;
    }

    public enum PartyScreenMode { Normal, TroopsManage }

    public class PartyScreenManager
    {
        public static PartyScreenManager Instance = new PartyScreenManager();
        public static PartyScreenLogic PartyScreenLogic;
        public PartyScreenMode CurrentMode;
    }

    public class PartyScreenLogic
    {
        public enum TroopType { Member }

        public enum PartyRosterSide { Left, Right }

        public PartyBase LeftOwnerParty, RightOwnerParty;
        public CharacterObject LeftPartyLeader, RightPartyLeader;
        public Func<CharacterObject, TroopType, PartyRosterSide, PartyBase, bool> IsTroopTransferable = delegate { return true; };

        public void SetTroopTransferableDelegate(Func<CharacterObject, TroopType, PartyRosterSide, PartyBase, bool> isTroopTransferable) => IsTroopTransferable = isTroopTransferable;
    }
}

namespace TaleWorlds.CampaignSystem.ViewModelCollection
{
    public class PartyVM
    {
        public List<CharacterObject> TransferableTroops;

        public PartyVM() => InitializeTroopLists();

        private void InitializeTroopLists()
        {
            PartyScreenLogic logic = PartyScreenManager.PartyScreenLogic;
            TransferableTroops = new[] { logic.LeftOwnerParty, logic.RightOwnerParty }.SelectMany((party, side) => party.Troops.Where(troop =>
                logic.IsTroopTransferable(troop, PartyScreenLogic.TroopType.Member, (PartyScreenLogic.PartyRosterSide)side, logic.LeftOwnerParty))).ToList();
        }
    }
}

namespace TaleWorlds.CampaignSystem.ViewModelCollection.CharacterDeveloper
{
    public class CharacterDeveloperVM
    {
        private List<CharacterDeveloper.CharacterVM> _heroList;

        public CharacterDeveloperVM(params Hero[] heroes) => _heroList = heroes.Select(hero => new CharacterDeveloper.CharacterVM(hero, OnPerkSelection)).ToList();

        public List<CharacterDeveloper.CharacterVM> HeroList => _heroList;

        private void OnPerkSelection(CharacterDeveloper.CharacterVM character)
        {
        }
    }

    public static class CharacterDeveloper
    {
        public class CharacterVM
        {
            public CharacterVM(Hero hero, Action<CharacterVM> onPerkSelection) => Hero = hero;

            public Hero Hero;
            public int UnspentCharacterPoints;

            /// <summary>
            /// Ignores the focus amount, unlike the game, which also refuses once the skill holds
            /// the maximum focus.
            /// </summary>
            public virtual bool CanAddFocusToSkillWithFocusAmount(int currentFocusAmount) => UnspentCharacterPoints > 0;
        }
    }
}

namespace TaleWorlds.Engine.Screens
{
    public static class ScreenManager
    {
        public static GauntletUI.GauntletLayer FocusedLayer;
    }
}

namespace TaleWorlds.Engine.GauntletUI
{
    public class GauntletMovie
    {
        public string MovieName;
    }

    public class GauntletLayer
    {
        public List<(GauntletMovie, object)> _moviesAndDatasources = new List<(GauntletMovie, object)>();

        /// <summary>
        /// Only records the movie name and data source, unlike the game, which builds the movie's
        /// widgets and binds them to the data source.
        /// </summary>
        public void LoadMovie(string movieName, object dataSource) => _moviesAndDatasources.Add((new GauntletMovie { MovieName = movieName }, dataSource));
    }
}
