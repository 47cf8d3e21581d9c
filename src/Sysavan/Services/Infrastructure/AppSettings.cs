/*
 * Serializable app settings: a market module field, plus a version that is read from
 * Application.version on each access.
 */
using System;
using UnityEngine;

namespace Sysavan.Services.Infrastructure
{
    [Serializable]
    public class AppSettings
    {
        public MarketModule marketModule;

        public string version => Application.version;
    }
}
