using System.IO;
using System.Linq;
using CompanionManagement;
using TaleWorlds.CampaignSystem;
using TaleWorlds.CampaignSystem.ViewModelCollection;
using TaleWorlds.Core;
using Xunit;

// One class, so that no two tests of the static game stand-in run at once.
public class CompanionManagementTests
{
    private static bool Movable(PartyVM party, string name) => Injections.ClanManageTroopTransferableDelegate(
        party.TransferableTroops.Single(troop => troop.Name == name), PartyScreenLogic.TroopType.Member, PartyScreenLogic.PartyRosterSide.Left, null);

    [Fact]
    public void PartyScreenKeepsLeadersAndRoleHolders()
    {
        Example.LoadModule();
        PartyVM party = Example.OpenPartyScreen();
        Example.Raise(TutorialContexts.PartyScreen);
        Assert.Equal(new[] { "Recruit", "Free hero" }, party.TransferableTroops.Select(troop => troop.Name));
        Assert.Matches(@"^\d\d/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3} Added Injections$", File.ReadLines("CMNoHarmony.txt").Last());
    }

    [Fact]
    public void RoleInTheRightPartyKeepsAHero()
    {
        PartyVM party = Example.OpenPartyScreen();
        PartyScreenManager.PartyScreenLogic.LeftOwnerParty.MobileParty.EffectiveScout = null;
        Assert.True(Movable(party, "Scout"));
        PartyScreenManager.PartyScreenLogic.RightOwnerParty.MobileParty.EffectiveSurgeon = party.TransferableTroops[1].HeroObject;
        Assert.False(Movable(party, "Scout"));
    }

    [Theory]
    [InlineData("LeftOwnerParty")]
    [InlineData("RightOwnerParty")]
    [InlineData("LeftPartyLeader")]
    [InlineData("RightPartyLeader")]
    public void MissingPartyOrLeaderRefuses(string missing)
    {
        PartyVM party = Example.OpenPartyScreen();
        typeof(PartyScreenLogic).GetField(missing).SetValue(PartyScreenManager.PartyScreenLogic, null);
        Assert.False(Movable(party, "Free hero"));
    }

    [Theory]
    [InlineData(PartyScreenMode.Normal, "PartyScreen")]
    [InlineData(PartyScreenMode.TroopsManage, "Other")]
    public void RuleNeedsTroopsManageAndListNeedsPartyScreen(PartyScreenMode mode, string movieName)
    {
        Example.LoadModule();
        PartyVM party = Example.OpenPartyScreen(movieName);
        PartyScreenManager.Instance.CurrentMode = mode;
        Example.Raise(TutorialContexts.PartyScreen);
        Assert.Equal(5, party.TransferableTroops.Count);
        Assert.Equal(mode == PartyScreenMode.Normal, PartyScreenManager.PartyScreenLogic.IsTroopTransferable(party.TransferableTroops[0], 0, 0, null));
    }
}
