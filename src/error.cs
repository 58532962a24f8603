using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace A_Killers_Dream
{
    /// <summary>
    /// A message box queued by Error_Call and shown by Error_Show.
    /// </summary>
    public class error
    {
        public PlayerIndex Player;
        public bool Show, Requested;
        public string Title, Text;
        public List<string> Buttons;
        public MessageBoxIcon Alert;
        public IAsyncResult Result;
    }
}
