using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Plugin.CurrentActivity;

namespace Loteria.Droid
{
    #region Application

    //
    // How to set a Main Application; 
    // https://developer.xamarin.com/guides/android/platform_features/android_application_entry/
    // 
    // When the Android runtime starts an application, it instantiates the class marked with 
    // ApplicationAttribute, calling the class constructor which must (like an Activity) have the 
    // special constructor signature required to support marshalling from Java. It then calls the 
    // virtual method Application.OnCreate() and the application's startup is complete. 

    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          :base(handle, transer)
        {

        }

        public override void OnCreate()
        {
            base.OnCreate();
            // Lifecycle callbacks keep CrossCurrentActivity pointing at the latest activity, which
            // plugins read to reach it.
            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Created, started and resumed all record the activity, so the plugin always sees the
        /// latest one. Paused, stopped and destroyed leave it set.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        { 
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;          
        }

        public void OnActivityStopped(Activity activity)
        {
            
        }
    }
    #endregion
}
