/*
 * Wraps a Java plugin object named by the subclass, creating it once on first use and calling its
 * onInitialize. Synchronous helpers call it through JNI, optionally wrapping a returned value or
 * protobuf bytes in an observable, and log native errors rather than throw. Async calls get a call
 * id from Java, then wait on the shared native message stream for the AsyncResult with that id.
 */
using System;
using System.IO;
using Connect.DependencyInjection;
using Connect.NativePluginInteraction.Messages;
using Connect.Utilities.ExtensionMethods.Reactive;
using Connect.Utilities.Assertions;
using Connect.UnityBridge;
using Connect.Logging;
using ProtoBuf;
using UniRx;
using UnityEngine;

// ReSharper disable InconsistentNaming

namespace Connect.NativePluginInteraction.Internal
{
	public abstract class AndroidPluginBase
	{
		/// <summary>
		/// Java singleton used to cancel pending async calls by id.
		/// </summary>
		private static readonly AndroidJavaObject asyncTaskRunner = new AndroidJavaClass("ecom.connect.AsyncTaskRunner")
			.GetStatic<AndroidJavaObject>("INSTANCE");

		/// <summary>
		/// Set even when construction throws, so initialization is attempted only once.
		/// </summary>
		private bool _initialized;

		private AndroidJavaObject _instance;

		private AndroidPluginMessageDispatcher AndroidPluginMessageDispatcher = Injector.Resolve<AndroidPluginMessageDispatcher>();

		internal AndroidPluginBase()
		{
			Assert.That(Device.IsMobile);
		}

		protected abstract string JavaClassName { get; }

		protected void Initialize()
		{
			if (_initialized) return;

			try
			{
				Log.Verbose("Initializing plugin {pluginClass}", JavaClassName);
				_instance = new AndroidJavaObject(JavaClassName);
				_instance.Call("onInitialize");
			}
			catch (Exception e)
			{
				Log.Error("Error initializing plugin {pluginClass}: {error}", JavaClassName, e);
			}

			_initialized = true;
		}

		protected void ExecuteMethod(string javaMethodName, params object[] parameters)
		{
			try
			{
				Initialize();

				_instance.Call(javaMethodName, parameters);
			}
			catch (Exception e)
			{
				Log.Error("Error executing {className}:{methodName} -- {ex}", JavaClassName, javaMethodName, e);
			}
		}

		protected IObservable<T> ExecuteMethod<T>(string javaMethodName, params object[] parameters)
		{
			// Create defers the native call to subscription time, once per subscriber.
			return Observable.Create<T>(observer =>
			{
				try
				{
					Initialize();

					var value = _instance.Call<T>(javaMethodName, parameters);

					observer.OnNext(value);
					observer.OnCompleted();
				}
				catch (Exception e)
				{
					Log.Error("Error executing {className}:{methodName} -- {ex}", JavaClassName, javaMethodName, e);
					// On failure the sequence completes without emitting rather than erroring.
					observer.OnCompleted();
				}

				return Disposable.Empty;
			});
		}

		protected IObservable<T> ExecuteMethodAndDeserialize<T>(string javaMethodName, params object[] parameters)
		{
			try
			{
				// Decodes each returned byte array as protobuf into T; a failed native call yields
				// an empty sequence.
				return ExecuteMethod<byte[]>(javaMethodName, parameters)
					.Select(bytes =>
					{
						using (var memoryStream = new MemoryStream(bytes))
						{
							return Serializer.Deserialize<T>(memoryStream);
						}
					});
			}
			catch (Exception e)
			{
				Log.Error(e);
				return Observable.Never<T>();
			}
    }

    /// <summary>
    /// Calls with no result data are decoded as Empty and mapped to Unit.
    /// </summary>
    protected IObservable<Unit> CallAsync(string javaMethodName, params object[] parameters) =>CallAsync<Empty>(javaMethodName, parameters).SelectUnit();

    protected IObservable<T> CallAsync<T>(string javaMethodName, params object[] parameters)
    {
      return Observable.Create<T>(observer =>
      {
        Initialize();
        // Java starts the work and returns the id that tags its AsyncResult.
        var callId = _instance.Call<long>(javaMethodName, parameters);
        return Listen().Select(wrapper => wrapper.AsyncResult).Where(asyncResult =>
          {
            // Other calls' results and non-async messages are skipped; First stops after the
            // match.
            return asyncResult != null && asyncResult.CallId == callId;

          }).First().Select((asyncResult) =>
          {
            if (asyncResult.ExceptionSpecified)
            {
              Log.Error("[AndroidPlugin] {0}.{1}(): {2}", JavaClassName, javaMethodName, asyncResult.Exception);
              // A native exception reaches the subscriber as OnError.
              throw new Exception(asyncResult.Exception);
            }

            using (var memoryStream = new MemoryStream(asyncResult.Payload))
            {
              return Serializer.Deserialize<T>(memoryStream);
            }
          })
          .DoOnCancel(() => asyncTaskRunner.Call("cancel", callId))
          .Subscribe(observer);
      });
    }

    protected IObservable<MessageWrapper> Listen()
    {
      return AndroidPluginMessageDispatcher.OnNativePluginMessageReceived;
    }
  }
}
