/*
 * JSON conversion abstraction; JsonService implements it with Newtonsoft.Json.
 */
using System;

namespace Sysavan.Core.Json
{
    public interface IJsonService
    {
        string Serialize(object value);
        T Deserialize<T>(string json);
        object Deserialize(string json, Type type);
    }
}
