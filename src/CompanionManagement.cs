/*
 * Patches the character and party screens whenever the tutorial context changes, using the event
 * as a signal that a screen has opened. Each handler first finds its view model by scanning the
 * focused Gauntlet layer's movie and data-source pairs for a movie name. On the character screen,
 * each entry of the view model's private hero list is swapped for a subclass with its own focus
 * rule, and the original perk-selection handler is kept. On the party screen in troop-management
 * mode, a custom transferability delegate is installed, then the private troop-list setup is run
 * again so the lists reflect it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.CampaignSystem.ViewModelCollection.CharacterDeveloper;
using TaleWorlds.Core;
using TaleWorlds.Engine.GauntletUI;
using TaleWorlds.Engine.Screens;
using NoHarmony;

namespace CompanionManagement
{
    public class CompanionManagement : NoHarmonyLoader
    {
        public override void NoHarmonyInit()
        {
            LogFile = "CMNoHarmony.txt";
            LogDateFormat = "dd/MM/yy HH:mm:ss.fff";
        }

        public override void NoHarmonyLoad()
        {
            // Injections is the only behavior added here, and all patching happens in its event
            // handlers.
            AddBehavior<Injections>();
        }
    }

    public class Injections : CampaignBehaviorBase
    {
        public override void RegisterEvents()
        {
            // Both handlers receive every context change and each returns early unless its own
            // context matches, so their order does not matter.
            Game.Current.EventManager.RegisterEvent<TutorialContextChangedEvent>(InjectScreenManageTroopDelegate);
            Game.Current.EventManager.RegisterEvent<TutorialContextChangedEvent>(InjectCharacterVM);
        }

        /// <summary>
        /// Nothing is saved, because the patches are applied again each time a screen opens.
        /// </summary>
        public override void SyncData(IDataStore dataStore)
        {
        }


        public void InjectCharacterVM(TutorialContextChangedEvent eve)
        {
            if (eve.NewContext != TutorialContexts.CharacterScreen)
                return;

            // The cast throws InvalidCastException if the focused layer is not a GauntletLayer.
            GauntletLayer layer = (GauntletLayer)ScreenManager.FocusedLayer;


            CharacterDeveloperVM vm = null;

            // If several movies match, the last one wins; with no match vm stays null and the
            // method returns.
            foreach (var pair in layer._moviesAndDatasources)
            {
                if (pair.Item1.MovieName == "CharacterDeveloper")
                    vm = (CharacterDeveloperVM)pair.Item2;
            }
            if (vm == null)
                return;

            // These private members are found by name, so if either name differs the lookups
            // return null and the code below throws NullReferenceException.
            FieldInfo fi_heroList = typeof(CharacterDeveloperVM).GetField("_heroList", BindingFlags.Instance | BindingFlags.NonPublic);
            MethodInfo mi_onPerkSelect = typeof(CharacterDeveloperVM).GetMethod("OnPerkSelection", BindingFlags.Instance | BindingFlags.NonPublic);

            List<CharacterDeveloper.CharacterVM> list = (List<CharacterDeveloper.CharacterVM>)fi_heroList.GetValue(vm);
            for (int i = 0; i < list.Count; i++)
            {
                // Each entry is rebuilt from its Hero. The delegate is bound to this vm, so perk
                // selections still reach its own handler.
                list[i] = new UCCharacterVM(
                    list[i].Hero,
                    (Action<CharacterDeveloper.CharacterVM>)mi_onPerkSelect.CreateDelegate(typeof(Action<CharacterDeveloper.CharacterVM>), vm)
                    );
            }
            // The list was changed in place, so this writes back the same reference.
            fi_heroList.SetValue(vm, list);
        }
        public void InjectScreenManageTroopDelegate(TutorialContextChangedEvent eve)
        {
            if (eve.NewContext != TutorialContexts.PartyScreen)
                return;

            if (PartyScreenManager.Instance.CurrentMode != PartyScreenMode.TroopsManage)
                return;
            
            // The delegate is set before the lists are rebuilt so the rebuild uses it.
            PartyScreenManager.PartyScreenLogic.SetTroopTransferableDelegate(ClanManageTroopTransferableDelegate);


            GauntletLayer layer = (GauntletLayer)ScreenManager.FocusedLayer;
            PartyVM vm = null;
            foreach (var pair in layer._moviesAndDatasources)
            {
                if (pair.Item1.MovieName == "PartyScreen")
                    vm = (PartyVM)pair.Item2;
            }
            if (vm != null)
            {
                MethodInfo mi_InitializeTroopList = vm.GetType().GetMethod("InitializeTroopLists", BindingFlags.Instance | BindingFlags.NonPublic);
                mi_InitializeTroopList.Invoke(vm, null);
            }
        }


        /// <summary>
        /// Returns true for every non-hero. A hero is blocked if it leads either side, if either
        /// owner party or leader is null, or if it holds an effective engineer, quartermaster,
        /// scout or surgeon role in a mobile owner party. For example, a companion who is the left
        /// party's effective surgeon gets false.
        /// </summary>
        public static bool ClanManageTroopTransferableDelegate(CharacterObject character, PartyScreenLogic.TroopType type, PartyScreenLogic.PartyRosterSide side, PartyBase LeftOwnerParty)
        {
            if (!character.IsHero)
                return true;
            // The negated conjunction returns false as soon as any one of these conditions fails.
            if (!(PartyScreenManager.PartyScreenLogic.RightPartyLeader != character && PartyScreenManager.PartyScreenLogic.LeftPartyLeader != character && PartyScreenManager.PartyScreenLogic.LeftOwnerParty != null && PartyScreenManager.PartyScreenLogic.RightOwnerParty != null &&
                PartyScreenManager.PartyScreenLogic.LeftPartyLeader != null))
                return false;
            if (PartyScreenManager.PartyScreenLogic.RightPartyLeader == null)
                return false;

            Hero hero = character.HeroObject;
            // Roles are checked only for mobile parties; a non-mobile owner skips this check.
            if (PartyScreenManager.PartyScreenLogic.LeftOwnerParty.IsMobile)
            {
                MobileParty mp = PartyScreenManager.PartyScreenLogic.LeftOwnerParty.MobileParty;
                if (mp.EffectiveEngineer == hero || mp.EffectiveQuartermaster == hero ||
                        mp.EffectiveScout == hero || mp.EffectiveSurgeon == hero)
                    return false;
            }
            if (PartyScreenManager.PartyScreenLogic.RightOwnerParty.IsMobile)
            {
                MobileParty mp = PartyScreenManager.PartyScreenLogic.RightOwnerParty.MobileParty;
                if (mp.EffectiveEngineer == hero || mp.EffectiveQuartermaster == hero ||
                       mp.EffectiveScout == hero || mp.EffectiveSurgeon == hero)
                    return false;
            }

            return true;
        }
    }

    public class UCCharacterVM : CharacterDeveloper.CharacterVM
    {
        public UCCharacterVM(Hero hero, Action<CharacterDeveloper.CharacterVM> onPerkSelection) : base(hero, onPerkSelection)
        {
        }


        /// <summary>
        /// Overrides the base method, so the screen's CharacterVM entries use this rule.
        /// </summary>
        public override bool CanAddFocusToSkillWithFocusAmount(int currentFocusAmount)
        {
            // With 4 focus and 2 unspent points this gives true; with 5 focus, or with 0 unspent
            // points, it gives false.
            return currentFocusAmount < 5 && UnspentCharacterPoints > 0;
        }
    }
}
