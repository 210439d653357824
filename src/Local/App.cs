namespace Local
{
}
