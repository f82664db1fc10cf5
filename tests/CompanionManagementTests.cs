using System.Linq;
using CompanionManagement;
using TaleWorlds.CampaignSystem;
using TaleWorlds.Core;
using Xunit;

// One class, as the game stand-in is static.
public class CompanionManagementTests
{
    [Fact]
    public void PartyScreenKeepsLeadersAndRoleHolders()
    {
        Example.LoadModule();
        var party = Example.OpenPartyScreen();
        Example.Raise(TutorialContexts.PartyScreen);
        Assert.Equal(new[] { "Recruit", "Free hero" }, party.TransferableTroops.Select(troop => troop.Name));
        Assert.Matches(@"^\d\d/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3} Added Injections$", System.IO.File.ReadLines("CMNoHarmony.txt").Last());
    }

    [Fact]
    public void CharacterScreenGetsTheModulesFocusRule()
    {
        Example.LoadModule();
        // Sets the focused layer that OpenCharacterScreen loads onto; without it that call fails.
        Example.OpenPartyScreen();
        Example.Raise(TutorialContexts.CharacterScreen);
        var entry = Example.OpenCharacterScreen().HeroList[1];
        Assert.Equal("Borin", Assert.IsType<UCCharacterVM>(entry).Hero.Name);
        Assert.False(entry.CanAddFocusToSkillWithFocusAmount(4));
        entry.UnspentCharacterPoints = 1;
        Assert.True(entry.CanAddFocusToSkillWithFocusAmount(4));
        Assert.False(entry.CanAddFocusToSkillWithFocusAmount(5));
    }

    [Theory]
    [InlineData("LeftOwnerParty")]
    [InlineData("LeftPartyLeader")]
    [InlineData("RightPartyLeader")]
    public void RuleRefusesWhenAPartyOrLeaderIsMissing(string missing)
    {
        var freeHero = Example.OpenPartyScreen().TransferableTroops.Last();
        typeof(PartyScreenLogic).GetField(missing).SetValue(PartyScreenManager.PartyScreenLogic, null);
        // The zeros convert to the first troop type and side. The call goes straight to the rule,
        // so the list built beforehand with the default delegate plays no part.
        Assert.False(Injections.ClanManageTroopTransferableDelegate(freeHero, 0, 0, null));
    }

    [Theory]
    [InlineData(PartyScreenMode.Normal, "PartyScreen")]
    [InlineData(PartyScreenMode.TroopsManage, "Other")]
    public void RuleNeedsTroopsManageAndListNeedsPartyScreen(PartyScreenMode mode, string movieName)
    {
        Example.LoadModule();
        var party = Example.OpenPartyScreen(movieName);
        PartyScreenManager.Instance.CurrentMode = mode;
        Example.Raise(TutorialContexts.PartyScreen);
        Assert.Equal(6, party.TransferableTroops.Count);
        Assert.Equal(mode == PartyScreenMode.Normal, PartyScreenManager.PartyScreenLogic.IsTroopTransferable(party.TransferableTroops[0], 0, 0, null));
    }
}
