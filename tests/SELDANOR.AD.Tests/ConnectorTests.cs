/*
 * Integration tests that run the SELDANOR.AD Connector against a live LDAP server. Most steps open
 * a fresh admin connection through Admin(); a test that changes several things keeps one connector
 * across its steps. The tests that change the directory put it back as they end: they re-enable
 * the user, reset the description to "Sales", or delete the entry they added.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using SELDANOR.AD;
using Xunit;

// Needs the test slapd of tests/servers/start-ldap.sh (127.0.0.1:3389, dc=seldanor,dc=test, entries of ad.ldif).
public class ConnectorTests
{
    const string Domain = "127.0.0.1:3389/dc=seldanor,dc=test";
    const string AdminDn = "cn=admin,dc=seldanor,dc=test";

    static Connector Admin() => new Connector(Domain, AdminDn, "secret");

    [Fact]
    public void FindsUsersAndReadsTheirAttributes()
    {
        Assert.Contains(Admin().GetUsers(), u => u.SamAccountName == "ivan" && u.Email == "ivan@seldanor.test");
        var attributes = Admin().GetUserAttributes("ivan", new List<string> { "mail", "description", "mail" });
        Assert.Equal("ivan@seldanor.test", attributes["mail"]);
        // "mail" is asked for twice, so a count of 2 shows that a repeated name gives one key.
        Assert.Equal(2, attributes.Count);
    }

    [Fact]
    public void LeavesOutComputerAccounts()
    {
        Assert.DoesNotContain(Admin().GetUsers(), u => u.SamAccountName == "ws01$");
        // The name is looked up without the trailing "$" of the computer account, and still no
        // user entry comes back.
        Assert.Null(Admin().GetUserEntry("ws01"));
    }

    [Fact]
    public void UnknownUserThrowsKeyNotFoundWithTheResourceText()
    {
        var ex = Assert.Throws<KeyNotFoundException>(() => Admin().GetUserAttributes("nobody", new List<string> { "mail" }));
        Assert.Equal("Потребителят не е намерен.", ex.Message);
    }

    [Fact]
    public void ReadsTheOrganizationalUnitTree()
    {
        // Assert.Single needs exactly one top-level unit, Staff, which holds exactly one unit,
        // Sales.
        var staff = Assert.Single(Admin().GetOrganizationalUnits().Values);
        Assert.Equal("Staff", staff.Name);
        Assert.Equal("Sales", Assert.Single(staff.OrganizationalUnitStore.Values).Name);
    }

    [Fact]
    public void ChangesUserAttributes()
    {
        var connector = Admin();
        connector.SetUserAttributes("ivan", new Dictionary<string, object> { { "description", "Sales team" } });
        Assert.Equal("Sales team", connector.GetUserAttributes("ivan", new List<string> { "description" })["description"]);
        // Puts the description back to "Sales" so that a rerun starts from the same value.
        connector.SetUserAttributes("ivan", new Dictionary<string, object> { { "description", "Sales" } });
    }

    [Fact]
    public void AuthenticatesWithTheRightPasswordOnly()
    {
        // Authenticate takes a full DN, not the sAMAccountName the other calls use.
        Assert.True(Admin().Authenticate("cn=ivan,ou=Sales,ou=Staff,dc=seldanor,dc=test", "ivanpass"));
        Assert.False(Admin().Authenticate("cn=ivan,ou=Sales,ou=Staff,dc=seldanor,dc=test", "wrong"));
    }

    [Fact]
    public void TellsGroupMembership()
    {
        Assert.True(Admin().IsMemberOfGroup("ivan", "Administrators"));
        // "Admin" is a prefix of "Administrators", so false here shows that the group name must
        // match whole.
        Assert.False(Admin().IsMemberOfGroup("ivan", "Admin"));
    }

    [Fact]
    public void DisablesAndEnablesAUser()
    {
        var connector = Admin();
        connector.ChangeState("ivan", false);
        // 512 is the AD normal-account value; disabling adds the ACCOUNTDISABLE bit (2), giving
        // 514.
        Assert.Equal(514, System.Convert.ToInt32(connector.GetUserAttributes("ivan", new List<string> { "userAccountControl" })["userAccountControl"]));
        connector.ChangeState("ivan", true);
        Assert.Equal(512, System.Convert.ToInt32(connector.GetUserAttributes("ivan", new List<string> { "userAccountControl" })["userAccountControl"]));
    }

    [Fact]
    public void DeletesAUser()
    {
        // CreateUserAccount cannot run here (see README): the entry is added directly.
        var ou = new DirectoryEntry("LDAP://" + Domain, AdminDn, "secret");
        // Created under the base DN with the admin credentials through System.DirectoryServices.
        var entry = ou.Children.Add("cn=petar", "user");
        entry.Properties["objectClass"].Value = "user";
        entry.Properties["cn"].Value = "petar";
        entry.Properties["sAMAccountName"].Value = "petar";
        entry.CommitChanges();

        Admin().DeleteUser("petar");
        Assert.Null(Admin().GetUserEntry("petar"));
    }
}
