// Stand-in for Silverlight's IApplicationService: lifetime objects that the phone starts with the app and
// stops when it closes (stubs/Phone).
namespace System.Windows
{
    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);
        void StopService();
    }

    public class ApplicationServiceContext { }
}
