// Stand-in for the direct-method types of Microsoft.Azure.Devices.Client: MethodRequest, MethodResponse, MethodCallback.
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Azure.Devices.Client
{
    /// <summary>Handler of one direct method; the returned response's status goes back to the caller.</summary>
    public delegate Task<MethodResponse> MethodCallback(MethodRequest methodRequest, object userContext);

    /// <summary>A direct method call that arrived from the hub.</summary>
    public sealed class MethodRequest
    {
        private readonly byte[] _data;

        internal MethodRequest(string name, byte[] data)
        {
            Name = name;
            _data = data ?? new byte[0];
        }

        public string Name { get; }

        /// <summary>The call's payload as UTF-8 text (JSON), or null when the call carried none.</summary>
        public string DataAsJson => _data.Length == 0 ? null : Encoding.UTF8.GetString(_data);
    }

    /// <summary>The answer to a direct method: a status and no result body.</summary>
    public sealed class MethodResponse
    {
        public MethodResponse(int status)
        {
            Status = status;
        }

        internal int Status { get; }

        /// <summary>Result JSON sent as the reply payload; the constructor the app uses gives none (empty payload).</summary>
        internal byte[] Result => new byte[0];
    }
}
