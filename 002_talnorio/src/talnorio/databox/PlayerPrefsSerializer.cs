/*
 * Stores objects in PlayerPrefs as Base64 of their UTF-8 JSON text and reads them back into a
 * requested type.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace talnorio.databox
{
    public static class PlayerPrefsSerializer
    {
        internal static void Save(string key, object item)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                byte[] json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(item));
                memoryStream.Write(json, 0, json.Length);
                byte[] bytes = memoryStream.ToArray();
                // Only Base64 is applied, so the value decodes without any key; for example, an
                // object serializing to {"a":1} is stored as "eyJhIjoxfQ==".
                string encryptBase64 = Convert.ToBase64String(bytes);
                PlayerPrefs.SetString(key, encryptBase64);
            }
        }

        internal static T Load<T>(string key)
        {
            // A missing key returns default(T), which is null for reference types; a stored string
            // that is not valid Base64 makes FromBase64String throw.
            if (!PlayerPrefs.HasKey(key))
            {
                return default(T);
            }
            string encryptedBase64 = PlayerPrefs.GetString(key, "__UNDEFINED__");
            byte[] encryptedBytes = Convert.FromBase64String(encryptedBase64);
            T t;
            using (MemoryStream memoryStream = new MemoryStream(encryptedBytes))
            {
                using (StreamReader reader = new StreamReader(memoryStream, Encoding.UTF8))
                {
                    t = JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
                }
            }
            return t;
        }
    }
}
