/*
 * Exercises the static MobileUnity container: factory, type and instance registrations,
 * constructor injection and unknown interfaces. Registrations outlive each test, so every test
 * uses interfaces that no other test registers.
 */
using Mobile.Core.Helpers;
using Xunit;

namespace Mobile.Core.Tests;

public class MobileUnityTests
{
    public interface IClock { }
    public class Clock : IClock { }
    public class OtherClock : IClock { }

    public interface ICounter { }
    public class Counter : ICounter { }

    public interface IClient { }
    public class Client : IClient { }

    public interface IAuth { IClient Client { get; } }
    public class Auth : IAuth
    {
        public Auth(IClient client) { Client = client; }
        public IClient Client { get; }
    }

    public interface INeverRegistered { }

    [Fact]
    public void LastRegistrationWins()
    {
        MobileUnity.RegisterType<IClock>(() => new Clock());
        // The type registration replaces the factory registered just before for the same
        // interface.
        MobileUnity.RegisterType<IClock, OtherClock>();

        Assert.IsType<OtherClock>(MobileUnity.Resolve<IClock>());
    }

    [Fact]
    public void InstanceIsKeptWhileTypeIsBuiltPerResolve()
    {
        var instance = new Counter();
        MobileUnity.RegisterInstance<ICounter>(instance);
        Assert.Same(instance, MobileUnity.Resolve<ICounter>());

        // Re-registering as a type drops the kept instance; each Resolve then builds a new
        // Counter.
        MobileUnity.RegisterType<ICounter, Counter>();
        Assert.NotSame(MobileUnity.Resolve<ICounter>(), MobileUnity.Resolve<ICounter>());
    }

    [Fact]
    public void ConstructorParametersAreResolved()
    {
        var client = new Client();
        MobileUnity.RegisterInstance<IClient>(client);
        // Auth's constructor takes an IClient, which Resolve fills from the instance registered
        // above.
        MobileUnity.RegisterType<IAuth, Auth>();

        Assert.Same(client, MobileUnity.Resolve<IAuth>().Client);
    }

    [Fact]
    public void UnregisteredInterfaceResolvesToNull()
    {
        Assert.False(MobileUnity.HasRegistered<INeverRegistered>());
        // Resolving an unregistered interface returns null instead of throwing.
        Assert.Null(MobileUnity.Resolve<INeverRegistered>());
    }
}
