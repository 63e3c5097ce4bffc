namespace MVVM.Inspector
{
}
