/*
 * Declares DataManager as an empty SingletonAsset subclass without members.
 */
using System.Security.Cryptography;
using FenleLio.Singletons;

namespace FenleLio.Data
{
    public class DataManager : SingletonAsset<DataManager>
    {
    }
}
