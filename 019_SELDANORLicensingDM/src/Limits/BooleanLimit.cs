/*
 * A limit that only switches a feature on or off; it holds no seats.
 */
namespace SELDANOR.Licensing.DM.Limits
{
    public class BooleanLimit : Limit
    {
        public bool Value { get; set; }

        public BooleanLimit(string id, string name, bool value) : base(id, name)
        {
            Type = LimitTypes.Boolean;
            Value = value;
        }
    }
}
