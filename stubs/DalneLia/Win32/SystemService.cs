// Stand-in for DalneLia.Win32, a library of the maker's that this repo does not hold.
using System.Runtime.InteropServices;

namespace DalneLia.Win32
{
    public interface ISystemService
    {
        bool IsArm64();
    }

    public class SystemService : ISystemService
    {
        public bool IsArm64() => SystemHelper.IsArm64();
    }

    public static class SystemHelper
    {
        /// <summary>The OS architecture, not the process's: an x64 process on Arm64 still counts.</summary>
        public static bool IsArm64() => RuntimeInformation.OSArchitecture == Architecture.Arm64;
    }
}
