// Namespaces the test sources import and use nothing from; declared here so that the imports bind.
namespace UnitTests.Tests { }
namespace UnitTests.Extensions { }
namespace Manifests { }
namespace Manifests.Num { }
namespace Include.DGN.num51 { }
namespace Kernel.Services { }
namespace BrokerDataClasses.Utilites { }
namespace BrokerDataClasses.Utilites.Financial { }
namespace BrokerDataClasses.Configs { }
namespace BrokerDataClasses.Dictionarys.Spr { }
namespace Broker.InfoClasses { }
namespace BrokerDataClasses.Service.G47Recalc.Strategies { }
