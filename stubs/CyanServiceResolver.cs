// Stand-in for the maker's service host framework: the base of the resolver that hands services
// to clients by interface name.
using System;

namespace Util.Cyan
{
    public abstract class CyanServiceResolver
    {
        protected CyanServiceResolver(object application)
        {
        }

        public object Resolve(string interfaceType)
        {
            return ResolveImpl(interfaceType);
        }

        protected virtual object ResolveImpl(string interfaceType)
        {
            throw new NotSupportedException(interfaceType);
        }
    }
}
