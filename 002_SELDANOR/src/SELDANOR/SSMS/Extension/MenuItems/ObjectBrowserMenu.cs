/*
 * Keeps a root Object Explorer menu and an optional databases menu, each with a clone of its first
 * state. AddChildToRoot and AddChildToDatabasesMenu add at most one child each until Reset clears
 * their flags and puts fresh clones of the saved state back into the fields.
 */
using Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer;

namespace SELDANOR.SSMS.Extension.MenuItems
{
    public class ObjectBrowserMenu
    {
        HierarchyObject OldMenu;
        HierarchyObject NewMenu;
        HierarchyObject OldDatabasesMenu;
        public bool RootMenuHasItems { get; set; }
        public bool DatabasesMenuHasItems { get; set; }
        public HierarchyObject DatabasesMenu { get; set; }

        public ObjectBrowserMenu(HierarchyObject menu)
        {
            NewMenu = menu;

            // OldMenu is always null on a new instance, so the clone is always taken.
            if(OldMenu == null)
            {
                OldMenu = NewMenu.Clone() as HierarchyObject; 
            } 

            RootMenuHasItems = false;


        }

        public void AddDatabasesMenu(object databasesmenu)
        {
            DatabasesMenu = databasesmenu as HierarchyObject;
            // Only the first databases menu passed in is saved; later calls change DatabasesMenu
            // but keep the first snapshot.
            if (OldDatabasesMenu == null)
            {
                OldDatabasesMenu = DatabasesMenu.Clone() as HierarchyObject;
            }
            DatabasesMenuHasItems = false;
        }

       

        public void AddChildToRoot(string name, object item)
        {
            // A second call is ignored until Reset or a caller sets the public flag back to false.
            if (!RootMenuHasItems)
            {
                NewMenu.AddChild(name, item);
                RootMenuHasItems = true;
            }

        }

        public void AddChildToDatabasesMenu(string name, object item)
        {
            if (!DatabasesMenuHasItems)
            {
             DatabasesMenu.AddChild(name, item);
                DatabasesMenuHasItems = true;
            }

        }

        public void Reset()
        {
            NewMenu = OldMenu.Clone() as HierarchyObject;
            RootMenuHasItems = false;
            // If AddDatabasesMenu was never called, the snapshot is null and DatabasesMenu becomes
            // null.
            DatabasesMenu = OldDatabasesMenu?.Clone() as HierarchyObject;
            DatabasesMenuHasItems = false;
        }




    }
}
