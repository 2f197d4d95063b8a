using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using UnityEngine;

/// Base of the game's view models: raises PropertyChanged when a field takes a new value.
[Serializable]
public abstract class ViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}

/// A value fetched from the server on demand; owners bind to it (seeing the current value, then its changes) and unbind when they close.
[Serializable]
public class ViewModelFetch<T> : ViewModel
{
    private readonly Func<UniTask<T>> fetcher;
    private readonly Action<Exception> onError;
    private readonly List<(object owner, string propertyName, PropertyChangedEventHandler handler)> bindings = new List<(object, string, PropertyChangedEventHandler)>();

    private T _value;
    public T Value
    {
        get => _value;
        set => SetField(ref _value, value);
    }

    public ViewModelFetch(Func<UniTask<T>> fetcher, Action<Exception> onError = null)
    {
        this.fetcher = fetcher;
        this.onError = onError;
    }

    public async UniTask<T> Fetch()
    {
        try
        {
            var result = await fetcher();
            _value = result;
            OnPropertyChanged(nameof(Value));
            return result;
        }
        catch (Exception e)
        {
            if (onError == null) throw;
            onError(e);
            return _value;
        }
    }

    public void Bind(object owner, string propertyName, Action onChanged)
    {
        PropertyChangedEventHandler handler = (_, args) =>
        {
            if (args.PropertyName == propertyName) onChanged();
        };
        bindings.Add((owner, propertyName, handler));
        PropertyChanged += handler;
        onChanged(); // the owner first sees the value already fetched
    }

    public void UnBind(object owner)
    {
        foreach (var binding in bindings.FindAll(b => b.owner == owner))
        {
            PropertyChanged -= binding.handler;
            bindings.Remove(binding);
        }
    }
}
