// Example of SELDANOR.AD (003): finds a user and reads its attributes, then lists the organizational
// units of the directory, over LDAP (here the test slapd of tests/servers/start-ldap.sh).
// Usage: ActiveDirectory.exe <host:port/base dn> <bind dn> <password> <user>
using System;
using System.Collections.Generic;
using SELDANOR.AD;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.Error.WriteLine("Usage: ActiveDirectory.exe <host:port/base dn> <bind dn> <password> <user>");
            return 2;
        }
        var connector = new Connector(args[0], args[1], args[2]);

        var attributes = connector.GetUserAttributes(args[3], new List<string> { "mail", "description" });
        foreach (var attribute in attributes)
            Console.WriteLine("{0}.{1} = {2}", args[3], attribute.Key, attribute.Value);

        foreach (var user in connector.GetUsers())
            Console.WriteLine("User: {0} <{1}>", user.SamAccountName, user.Email);
        Print(connector.GetOrganizationalUnits(), "");
        return 0;
    }

    static void Print(OrganizationalUnitStore units, string indent)
    {
        if (units == null) return;
        foreach (var unit in units.Values)
        {
            Console.WriteLine("{0}OU: {1}", indent, unit.Name);
            Print(unit.OrganizationalUnitStore, indent + "  ");
        }
    }
}
