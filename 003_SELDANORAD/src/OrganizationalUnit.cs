/*
 * A mutable record with no validation; neither constructor sets the store, so it stays null until
 * a caller assigns it.
 */
namespace SELDANOR.AD
{
    public class OrganizationalUnit
    {

        #region NameProperty
        public string Name { get; set; }
        #endregion

        #region OrganizationalUnitStoreProperty
        public OrganizationalUnitStore OrganizationalUnitStore { get; set; }
        #endregion

        #region EmptyConstructor
        public OrganizationalUnit() {}
        #endregion

        #region NameConstructor
        public OrganizationalUnit(string name)
        {
            // The name is stored as given, even when it is null or empty.
            this.Name = name;
        }
        #endregion

    }
}
