/*
 * Names that files import but do not use: the type Alpha.Event (aliased as Event) and the
 * namespace Alpha.Dialogs.
 */
namespace Alpha {

    public class Event {
    }
}

namespace Alpha.Dialogs {
}
