using System;
using System.Collections.Generic;

namespace MelmeVio.User
{
    /// <summary>
    /// The players a social look-up returns, read from the server's array wrapped as
    /// {"collection": [...]}.
    /// </summary>
    [Serializable]
    public class CredentialsHelper
    {
        public List<Credentials> collection = new List<Credentials>();
    }
}
