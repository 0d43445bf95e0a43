namespace Quaretix.Installer.Shared.V1
{
    /// <summary>
    /// A result code of the installer. The core hands back its own instances, so two errors are
    /// equal when their ids are; the name picks the localized texts (Err_{Name}String).
    /// </summary>
    public class Error
    {
        public Error(int id, string name, bool fatal)
        {
            Id = id;
            Name = name;
            Fatal = fatal;
        }

        public int Id { get; }

        public string Name { get; }

        public bool Fatal { get; }

        public static explicit operator int(Error error)
        {
            return error.Id;
        }

        public static bool operator ==(Error left, Error right)
        {
            return ReferenceEquals(left, right) || (!ReferenceEquals(left, null) && left.Equals(right));
        }

        public static bool operator !=(Error left, Error right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is Error other && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
