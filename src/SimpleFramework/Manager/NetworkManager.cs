// No code here opens a connection, so StartUp registers no NetworkManager and GameManager finds none to unload.
namespace SimpleFramework.Manager
{
    public class NetworkManager
    {
        public void Unload()
        {
        }
    }
}
