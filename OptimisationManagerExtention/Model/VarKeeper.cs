using System;

namespace OptimisationManagerExtention.Model
{
    /// <summary>
    /// A named value that reports each SetVar with its name, so a model can pass the change on as
    /// PropertyChanged.
    /// </summary>
    class VarKeeper<T>
    {
        public VarKeeper(string name, T value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }
        public T Value { get; private set; }

        public event Action<string> PropertyChanged;

        public void SetVar(T value)
        {
            Value = value;
            PropertyChanged?.Invoke(Name);
        }

        public static implicit operator T(VarKeeper<T> keeper) => keeper.Value;
    }
}
