// Namespaces that game files import but take nothing from (Tutorial.cs, Ai.cs, FyberManager.cs ...).
namespace FenleLio.Utilities { }
namespace FenleLio.Notifications { }
