/*
 * Registers delegate shapes with the AppDomain's DelegateManager in two steps. First come the
 * Action and Func shapes that hotfix lambdas take. Then come convertors that turn those shapes
 * into the delegate types that Unity, DOTween and DragonBones expect.
 */
using System;
using UnityEngine.Events;
using UnityEngine.U2D;
using DG.Tweening;
using DG.Tweening.Core;
using DragonBones;
using ILRuntime.Runtime.Intepreter;

/// <summary>
/// Registers the delegate types that hotfix code hands to the main assembly and to plugins:
/// UI events, tween callbacks, int tweens, list sorting, sprite atlas requests and armature events.
/// </summary>
public static class ManualDelegateRegister
{
    public static void Register(ILRuntime.Runtime.Enviorment.AppDomain appdomain)
    {
        var dm = appdomain.DelegateManager;

        // Each shape registered here must match a cast in the convertors below. For example,
        // DOSetter<int> casts to Action<int>, which RegisterMethodDelegate<int> registers.
        dm.RegisterMethodDelegate<bool>();
        dm.RegisterMethodDelegate<int>();
        dm.RegisterFunctionDelegate<int>();
        dm.RegisterFunctionDelegate<ILTypeInstance, ILTypeInstance, int>();
        dm.RegisterMethodDelegate<SpriteAtlas>();
        dm.RegisterMethodDelegate<string, Action<SpriteAtlas>>();
        dm.RegisterMethodDelegate<string, EventObject>();

        dm.RegisterDelegateConvertor<UnityAction>(act => new UnityAction(() => ((Action)act)()));
        dm.RegisterDelegateConvertor<UnityAction<bool>>(act => new UnityAction<bool>(v => ((Action<bool>)act)(v)));
        dm.RegisterDelegateConvertor<TweenCallback>(act => new TweenCallback(() => ((Action)act)()));
        dm.RegisterDelegateConvertor<DOGetter<int>>(act => new DOGetter<int>(() => ((Func<int>)act)()));
        dm.RegisterDelegateConvertor<DOSetter<int>>(act => new DOSetter<int>(v => ((Action<int>)act)(v)));
        // Hotfix list sorts compare ILTypeInstance objects. The Comparison therefore wraps a
        // Func<ILTypeInstance, ILTypeInstance, int> and returns its int unchanged.
        dm.RegisterDelegateConvertor<Comparison<ILTypeInstance>>(act =>
            new Comparison<ILTypeInstance>((a, b) => ((Func<ILTypeInstance, ILTypeInstance, int>)act)(a, b)));
        dm.RegisterDelegateConvertor<ListenerDelegate<EventObject>>(act =>
            new ListenerDelegate<EventObject>((type, e) => ((Action<string, EventObject>)act)(type, e)));
    }
}
