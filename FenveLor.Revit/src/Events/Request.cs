/*
 * Holds one pending RequestId as an int. Make overwrites it atomically, and Take returns it while
 * atomically resetting it to zero.
 */
using Autodesk.Revit.UI.Events;
using FenveLor.Models;
using System.Threading;

namespace FenveLor.Events
{
    public class Request
    {
        int m_request = 0;

        public RequestId Take()
        {
            return (RequestId)Interlocked.Exchange(ref m_request, 0);
        }

        public void Make(RequestId request)
        {
            Interlocked.Exchange(ref m_request, (int)request);
        }
    }
}
