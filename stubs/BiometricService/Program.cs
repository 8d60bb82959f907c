// Temporary compile placeholder; replaced by the biometric stand-in of issue 6.
namespace BiometricService
{
    public static class Program
    {
        public static void Main()
        {
            throw new System.NotImplementedException();
        }
    }
}
