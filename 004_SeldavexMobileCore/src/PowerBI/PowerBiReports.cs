namespace Seldavex.Mobile.Core.PowerBI
{
    using Domain;
    using Resources;
}
