/*
 * Turns serializable objects into Base64 text with BinaryFormatter, and turns that text back into
 * objects.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System;

public class Helper : MonoBehaviour
{

    //Convert a object to string
    public static string ObjectToStr<T>(T _saveMe)
    {
        BinaryFormatter _bf = new BinaryFormatter();
        MemoryStream _ms = new MemoryStream();
        _bf.Serialize(_ms, _saveMe);
        return Convert.ToBase64String(_ms.GetBuffer());
    }

    //Convert a string to an Object
    public static T StrToObject<T>(string _data) where T : class
    {
        // Null or empty input returns null without decoding. The result is cast with as, so a
        // payload of another type also yields null. Bad Base64 or a failed deserialize is rethrown
        // as a plain Exception that carries only the original message.
        if(!String.IsNullOrEmpty(_data))
        {
            BinaryFormatter _bf = new BinaryFormatter();
        
            try
            {
                MemoryStream _ms = new MemoryStream(Convert.FromBase64String(_data));
                _ms.Position = 0;
                T _result = _bf.Deserialize(_ms) as T;
              
                return _result;

            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }
        }
        return null;
    }
}
