/*
 * Wraps a Java-side GCM helper class for Unity: Register sends the sender IDs and passes the
 * returned token to a callback, and Unregister asks the same class to drop the registration.
 */
using System;
using UnityEngine;

namespace AWSSDK.Examples {

    public class GCM {

        private const string CLASS_NAME = "com.amazonaws.unity.AWSUnityGCMWrapper";

        public static void Register(Action<string> OnRegisterCallback, params string[] senderId) {
            using (AndroidJavaClass wrapper = new AndroidJavaClass(CLASS_NAME)) {
                // Several IDs travel as one comma-separated string, so "a" and "b" become "a,b".
                string serialSenderID = String.Join(",", senderId);
                string token = wrapper.CallStatic<string>("register", serialSenderID);
                if (OnRegisterCallback != null)
                    OnRegisterCallback(token);
            }
        }
        public static void Unregister() {
            // Only Android calls into Java; other platforms return at once.
            if (Application.platform == RuntimePlatform.Android) {
                using (AndroidJavaClass wrapper = new AndroidJavaClass(CLASS_NAME)) {
                    wrapper.CallStatic("unregister");
                }
            }
        }
    }
}
