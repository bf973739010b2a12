/*
 * WCF contract: one operation takes stroke XML, the other returns a greeting.
 */
using System.ServiceModel;

namespace SilverlightWS
{
    [ServiceContract]
    public interface IService1
    {

        [OperationContract]
        void SaveImage(string strXml);

        [OperationContract]
        string Ping();

    }
}
