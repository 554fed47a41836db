/*
 * Contract for reading the machine's model names, manufacturer and model checks, and BIOS fields.
 */
namespace DalneLia.Infrastructure
{
    public interface IInfrastructure
    {
        bool IsCertainModel(string[] modelNames);
        bool IsBriveriaProduct();
        string GetDeviceModelName();
        string GetDevicePrimaryModelName();
        string GetBiosInformation(string field);
    }
}
