namespace Clarion.Driver
{
}
