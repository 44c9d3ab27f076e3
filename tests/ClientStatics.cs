using Xunit;

namespace Tests
{
    /// <summary>
    /// The client keeps its server addresses in statics (Api, Queue, CryptoProvider), so the tests
    /// that set them run one after another.
    /// </summary>
    [CollectionDefinition(Name)]
    public class ClientStatics
    {
        public const string Name = "Client statics";
    }
}
