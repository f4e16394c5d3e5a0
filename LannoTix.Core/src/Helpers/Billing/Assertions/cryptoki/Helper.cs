/*
 * Turns native function pointers into typed delegates and sorts exceptions into critical and
 * non-critical kinds.
 */
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace LannoTix.Core.Helpers.Billing.Assertions.cryptoki
{
    static class Helper
    {
        [SecurityCritical]
        public static TDelegate GetDelegateForFunctionPointer<TDelegate>(System.IntPtr ptr)
        {
            // Marshal returns a plain Delegate, and a generic type parameter cannot be cast from
            // it directly, so the cast goes through object first.
            return (TDelegate)(object)Marshal.GetDelegateForFunctionPointer(ptr, typeof(TDelegate));
        }

        public static bool IsCriticalException(System.Exception ex)
        {
            // Because `is` also matches subclasses, derived exception types count as critical too.
            return (ex is System.NullReferenceException
                    || ex is System.StackOverflowException
                    || ex is System.OutOfMemoryException
                    || ex is System.Threading.ThreadAbortException
                    || ex is System.ExecutionEngineException
                    || ex is System.IndexOutOfRangeException
                    || ex is System.AccessViolationException);
        }
    }
}
