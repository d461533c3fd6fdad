// Stand-in for the phone's launcher: starts the app's activity marked MainLauncher = true, then the text screen runs until quit.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.App;
using Xamarin.Forms.Platform.Android;

var launcher = Directory.GetFiles(AppContext.BaseDirectory, "*.dll")
    .SelectMany(file =>
    {
        try
        {
            return Assembly.LoadFrom(file).GetTypes();
        }
        catch (Exception)
        {
            return Type.EmptyTypes;
        }
    })
    .First(type => typeof(Activity).IsAssignableFrom(type) && type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

TextScreen.Run(() => Application.Context.StartActivity(launcher));
