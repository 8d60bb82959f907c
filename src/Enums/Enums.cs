/*
 * Enumerations for product menu types, payment methods, sounds, device groups and the camera,
 * light and printer kinds.
 */
namespace SelfUI.Enums
{
    /// <summary>
    /// Stored in the database as the int value, so reordering members would change what existing
    /// rows mean; ImageHandler keys its layouts on these.
    /// </summary>
    public enum MENU_TYPES
    {
        POLACARD,
        PHOTOROLL,
        CINEDATE,
        RETROFILM,
        LOVECARD,
        POSTCARD,
        BOOKMARK,
        PHOTODATE,
        MAGAZINE,
        MOMO,
        MINECRAFT,
        OSCAR,
        MAGIC_MOTHER,
        CARIBOU_STYLE,
        PASSPHOTO
    }

    public enum PAYMENT_TYPES
    {
        CASH,
        POS,
        QR,
        FLASK,
        IRAQ,
        ZENNOZA
    }

    public enum SOUND_TYPE
    {
        CLICK,
        BARCODE,
        CASH,
        POS,
        QR,
        CAMERA,
        SHUTTER,
        PRINT
    }

    public enum GROUP_TYPES
    {
        GENERAL,
        CARIBOU
    }

    public enum CAMERA_TYPES
    {
        CANON,
        LOGITECH
    }

    public enum LIGHT_TYPES
    {
        RASPI,
        ARDUINO
    }

    public enum PRINTER_TYPES
    {
        DNP,
        KODAK
    }
}
