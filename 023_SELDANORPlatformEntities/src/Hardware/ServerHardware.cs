namespace SELDANOR.Platform.Entities.Hardware
{
    public class ServerHardware
    {
    }
}
