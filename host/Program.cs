/*
 * Runs Service1 in a console process at a fixed local HTTP address, serving requests until Enter
 * is pressed.
 */
using System;
using System.ServiceModel;

namespace SilverlightWS
{
    // Self-host example: does the part that IIS does in the real deployment.
    public static class Program
    {
        public static void Main()
        {
            Uri address = new Uri("http://localhost:8080/Service1.svc");
            ServiceHost host = new ServiceHost(typeof(Service1));
            // Endpoints must be added before Open, because an opened host rejects changes to its
            // description.
            host.AddServiceEndpoint(typeof(IService1), new BasicHttpBinding(), address);
            host.Open();
            Console.WriteLine("Service1 listening at " + address);
            Console.WriteLine("Press Enter to stop.");
            Console.ReadLine();
            host.Close();
        }
    }
}
