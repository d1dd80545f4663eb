namespace DalreNia.Enums
{
    public enum PictureStatus
    {
        Missing = -1,            // this is used whtn a picture has not even made it to the system yet
        UnProcessed = 0,
        Processing = 1,
        NotValid = 2,
        NeedsPhotoshop = 3,
        Approved = 4,            // Everythig ok with this new style
        OutSourcing = 5
    }
}
