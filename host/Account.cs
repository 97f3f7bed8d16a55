// The account center's, the login popup's and the store's payment jobs the host plays by name.
using UnityEngine;

namespace Host
{
    public static partial class Program
    {
        static Job AccountJobs(string name) => name switch
        {
            _ => null,
        };
    }
}
