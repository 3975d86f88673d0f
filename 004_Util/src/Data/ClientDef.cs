namespace Data {
}
