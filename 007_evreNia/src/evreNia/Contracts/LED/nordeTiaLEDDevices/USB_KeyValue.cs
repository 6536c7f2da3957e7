namespace evreNia.Contracts.LED.nordeTiaLEDDevices
{
    /// <summary>
    /// Keyboard codes from the USB HID keyboard usage page, sent to the device as raw numbers.
    /// Changing a value changes which key the device reports.
    /// </summary>
    public enum USB_KeyValue
    {
        /// <summary>
        /// Codes 0x02 and 0x03 are not defined here.
        /// </summary>
        KC_NO = 0x00, // No Event
        KC_TRNS = 0x01, // Transparent

        /// <summary>
        /// Letters run in sequence from 0x04, so KC_A + n gives the nth letter, for example KC_A +
        /// 2 is KC_C at 0x06.
        /// </summary>
        KC_A = 0x04,
        KC_B = 0x05,
        KC_C = 0x06,
        KC_D = 0x07,
        KC_E = 0x08,
        KC_F = 0x09,
        KC_G = 0x0A,
        KC_H = 0x0B,
        KC_I = 0x0C,
        KC_J = 0x0D,
        KC_K = 0x0E,
        KC_L = 0x0F,

        KC_M = 0x10,
        KC_N = 0x11,
        KC_O = 0x12,
        KC_P = 0x13,
        KC_Q = 0x14,
        KC_R = 0x15,
        KC_S = 0x16,
        KC_T = 0x17,
        KC_U = 0x18,
        KC_V = 0x19,

        KC_W = 0x1A,
        KC_X = 0x1B,
        KC_Y = 0x1C,
        KC_Z = 0x1D,

        /// <summary>
        /// Digits run from 1 at 0x1E to 9 at 0x26, and 0 comes last at 0x27, not first.
        /// </summary>
        KC_1 = 0x1E, // 1 !
        KC_2 = 0x1F, // 2 @
        KC_3 = 0x20, // 3 #
        KC_4 = 0x21, // 4 $
        KC_5 = 0x22, // 5 %
        KC_6 = 0x23, // 6 ^
        KC_7 = 0x24, // 7 &
        KC_8 = 0x25, // 8 *
        KC_9 = 0x26, // 9 (
        KC_0 = 0x27, // 0 )

        KC_ENT = 0x28, // Enter
        KC_ESC = 0x29, // Escape
        KC_BSPC = 0x2A, // Backspace
        KC_TAB = 0x2B, // Tab
        KC_SPC = 0x2C, // Space
        KC_MINS = 0x2D, // - _
        KC_EQL = 0x2E, // = +
        KC_LBRC = 0x2F, // [ {
        KC_RBRC = 0x30, // ] }
        KC_BSLS = 0x31, // \ |
        KC_NUHS = 0x32, // Non-US # ~
        KC_SCLN = 0x33, // ; :
        KC_QUOT = 0x34, // ' "
        KC_GRV = 0x35, // Grave accent and tilde
        KC_COMM = 0x36, // , <
        KC_DOT = 0x37, // . >
        KC_SLSH = 0x38, // / ?
        KC_CAPS = 0x39, // Caps Lock

        /// <summary>
        /// F1 to F12 are contiguous, from 0x3A to 0x45. F13 to F24 start at 0x68 in a separate
        /// block.
        /// </summary>
        KC_F1 = 0x3A,
        KC_F2 = 0x3B,
        KC_F3 = 0x3C,
        KC_F4 = 0x3D,
        KC_F5 = 0x3E,
        KC_F6 = 0x3F,
        KC_F7 = 0x40,
        KC_F8 = 0x41,
        KC_F9 = 0x42,
        KC_F10 = 0x43,
        KC_F11 = 0x44,
        KC_F12 = 0x45,

        KC_PSCR = 0x46, // Print Screen
        KC_SLCK = 0x47, // Scroll Lock
        KC_PAUS = 0x48, // Pause
        KC_INS = 0x49, // Insert
        KC_HOME = 0x4A, // Home
        KC_PGUP = 0x4B, // Page Up
        KC_DEL = 0x4C, // Delete Forward
        KC_END = 0x4D, // End
        KC_PGDN = 0x4E, // Page Down
        KC_RGHT = 0x4F, // Right Arrow
        KC_LEFT = 0x50, // Left Arrow
        KC_DOWN = 0x51, // Down Arrow
        KC_UP = 0x52, // Up Arrow
        KC_NLCK = 0x53, // Num Lock

        KC_PSLS = 0x54, // Keypad Slash
        KC_PAST = 0x55, // Keypad Asterisk
        KC_PMNS = 0x56, // Keypad Minus
        KC_PPLS = 0x57, // Keypad Plus
        KC_PENT = 0x58, // Keypad Enter

        /// <summary>
        /// Keypad digits follow the same order, with 1 through 9 and then 0 at 0x62.
        /// </summary>
        KC_P1 = 0x59, // Keypad 1 and End
        KC_P2 = 0x5A, // Keypad 2 and Down Arrow
        KC_P3 = 0x5B, // Keypad 3 and Page Down
        KC_P4 = 0x5C, // Keypad 4 and Left Arrow
        KC_P5 = 0x5D, // Keypad 5
        KC_P6 = 0x5E, // Keypad 6 and Right Arrow
        KC_P7 = 0x5F, // Keypad 7 and Home
        KC_P8 = 0x60, // Keypad 8 and Up Arrow
        KC_P9 = 0x61, // Keypad 9 and Page Up
        KC_P0 = 0x62, // Keypad 0 and Insert
        KC_PDOT = 0x63, // Keypad . and Delete

        KC_NUBS = 0x64, // Non-US \ |
        KC_APP = 0x65, // Application
        KC_POWER = 0x66, // Power
        KC_PEQL = 0x67, // Keypad =
        KC_F13 = 0x68, // F13
        KC_F14 = 0x69, // F14
        KC_F15 = 0x6A, // F15
        KC_F16 = 0x6B, // F16
        KC_F17 = 0x6C, // F17
        KC_F18 = 0x6D, // F18
        KC_F19 = 0x6E, // F19
        KC_F20 = 0x6F, // F20
        KC_F21 = 0x70, // F21
        KC_F22 = 0x71, // F22
        KC_F23 = 0x72, // F23
        KC_F24 = 0x73, // F24
        KC_EXECUTE = 0x74, // Execute
        KC_HELP = 0x75, // Help
        KC_MENU = 0x76, // Menu
        KC_SELECT = 0x77, // Select
        KC_STOP = 0x78, // Stop
        KC_AGAIN = 0x79, // Again
        KC_UNDO = 0x7A, // Undo
        KC_CUT = 0x7B, // Cut
        KC_COPY = 0x7C, // Copy
        KC_PASTE = 0x7D, // Paste
        KC_FIND = 0x7E, // Find

        /// <summary>
        /// There is a gap at 0x7F to 0x81, so those codes are not defined here.
        /// </summary>
        KC_LCAP = 0x82, // Locking Caps Lock
        KC_LNUM = 0x83, // Locking Num Lock
        KC_LSCR = 0x84, // Locking Scroll Lock

        KC_PCMM = 0x85, // Keypad Comma
        KC_KP_EQUAL_AS400 = 0x86, // Keypad Equal Sign on AS/400

        KC_RO = 0x87, // International1
        KC_KANA = 0x88, // International2
        KC_JYEN = 0x89, // International3
        KC_HENK = 0x8A, // International4
        KC_MHEN = 0x8B, // International5
        KC_INT6 = 0x8C, // International6
        KC_INT7 = 0x8D, // International7
        KC_INT8 = 0x8E, // International8
        KC_INT9 = 0x8F, // International9

        KC_HAEN = 0x90, // Language 1
        KC_HANJ = 0x91, // Language 2
        KC_LANG3 = 0x92, // Language 3
        KC_LANG4 = 0x93, // Language 4
        KC_LANG5 = 0x94, // Language 5
        KC_LANG6 = 0x95, // Language 6
        KC_LANG7 = 0x96, // Language 7
        KC_LANG8 = 0x97, // Language 8
        KC_LANG9 = 0x98, // Language 9

        KC_ERAS = 0x99, // Erase-Eaze
        KC_SYSREQ = 0x9A, // Sys Req/Attention
        KC_CANCEL = 0x9B, // Cancel
        /// <summary>
        /// KC_CLR and KC_CLEAR share 0x9C. Because the enum has duplicate values, ToString and
        /// switch over these two are ambiguous.
        /// </summary>
        KC_CLR = 0x9C, // Clear
        KC_CLEAR = 0x9C, // Clear
        KC_PRIOR = 0x9D, // Prior
        /// <summary>
        /// There is a gap at 0x9E to 0x9F.
        /// </summary>
        KC_OUT = 0xA0, // Out
        KC_OPER = 0xA1, // Oper
        KC_CLEAR_AGAIN = 0xA2, // Clear/Again
        KC_CRSEL = 0xA3, // CrSel/Props
        KC_EXSEL = 0xA4, // ExSel

        /// <summary>
        /// Codes from here through 0xBE are system, media and browser keys kept in this same enum.
        /// </summary>
        KC_PWR = 0xA5, // Power Down
        KC_SLEP = 0xA6, // Sleep
        KC_WAKE = 0xA7, // Wake Up

        KC_MUTE = 0xA8, // Mute
        KC_VOLU = 0xA9, // Volume Up
        KC_VOLD = 0xAA, // Volume Down
        KC_MNXT = 0xAB, // Scan Next Track
        KC_MPRV = 0xAC, // Scan Previous Track
        KC_MSTP = 0xAD, // Stop
        KC_MPLY = 0xAE, // Play
        KC_MSEL = 0xAF,
        KC_EJCT = 0xB0, // Eject

        KC_MAIL = 0xB1, // Mail
        KC_CALC = 0xB2, // Calculator
        KC_MYCM = 0xB3, // My Computer

        KC_WWW_SEARCH = 0xB4, // WWW Search
        KC_WWW_HOME = 0xB5, // WWW Home
        KC_WWW_BACK = 0xB6, // WWW Back
        KC_WWW_FORWARD = 0xB7, // WWW Forward
        KC_WWW_STOP = 0xB8, // WWW Stop
        KC_WWW_REFRESH = 0xB9, // WWW Refresh
        KC_WWW_FAVORITES = 0xBA, // WWW Favorites

        KC_MFFD = 0xBB, // Media Fast Forward
        KC_MRWD = 0xBC, // Media Rewind
        KC_BRIU = 0xBD, // Brightness Up
        KC_BRID = 0xBE, // Brightness Down

        /// <summary>
        /// Modifiers occupy 0xE0 to 0xE7, left side first, in the order Control, Shift, Alt, GUI.
        /// </summary>
        KC_LCTL = 0xE0, // Left Control
        KC_LSFT = 0xE1, // Left Shift
        KC_LALT = 0xE2, // Left Alt
        KC_LGUI = 0xE3, // Left GUI
        KC_RCTL = 0xE4, // Right Control
        KC_RSFT = 0xE5, // Right Shift
        KC_RALT = 0xE6, // Right Alt
        KC_RGUI = 0xE7, // Right GUI
    }
}
